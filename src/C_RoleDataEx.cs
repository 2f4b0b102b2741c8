/*
 * Adds client-side queries and calculations to the inherited role data: building and citizen
 * levels, unit attributes, combat damage, barrack slots, PvE unlocks, shop prices, god-power
 * queues, resource caps, login bonus and tutorial flags. Many methods read a stored tmpID, fetch
 * its template from GameDataDB, and combine it with the dictionaries inherited from S_RoleData.
 * Attributes are filled in two stages. A Table step copies template values into the temp record's
 * table block, and a Final step derives the final block from it. The combat formulas read only the
 * final block, so both stages must run before combat values are requested. Several methods write
 * straight into buildingData, citizenData and the temp records, and schedule checks take the
 * current time as UtcNow plus Project2App.instance.CorrectionTime.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Declares no fields of its own; every method works on the collections and records inherited from
/// S_RoleData or on GameDataDB templates.
/// </summary>
public class C_RoleDataEx : S_RoleData
{
    public C_RoleDataEx()
        : base()
    { }

    ///////////////////////////////////////////////////////////////////////////////
    // 道具消耗

    public int GetItemMallPoint()
    {
        // The spendable item-mall total is the plain sum of the P and G counters, with no cap.
        return baseRoleData.itemMallPointP + baseRoleData.itemMallPointG;
    }

    ///////////////////////////////////////////////////////////////////////////////
    // 資料等級計算

    public int GetBuildingLv(S_BuildingData pBuilding)
    {
        // A null building or an unknown template both give level 0, so callers cannot tell "no
        // building" from "level 0".
        if (pBuilding == null)
            return 0;

        S_Unit_Tmp unitTmp = GameDataDB.UnitDB.GetData(pBuilding.tmpID);
        if (unitTmp == null)
            return 0;

        // table的大樓等級資訊
        int team_lv = unitTmp.Level;
        // 正在升級
        if (pBuilding.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
            team_lv--;

        // A building in the Upgrade state reports one level below its template, e.g. template
        // Level 4 while upgrading gives 3, matching SetBuildAttr_Table which also uses the
        // previous template during an upgrade.
        return team_lv;
    }

    public int GetCastleLv()
    {
        // The castle is always read from key 0 of buildingData, so this depends on that entry
        // existing.
        return GetBuildingLv(GetBuildingData_Castle());
    }

    // v1.0.7
    public int GetCitizenIntensifyLvLimitation()
    {
        // The limit follows castle level through GetCitizenIntensifyLvLimitationWithLv.
        return GetCitizenIntensifyLvLimitationWithLv(GetBuildingLv(GetBuildingData_Castle()));
    }
    public int GetCitizenIntensifyLvLimitationWithLv(int Lv)
    {
        // Linear in level: castle level 4 gives 4 * 5 + 10 = 30, and level 0 still allows 10.
        return (Lv * 5) + 10;
    }

    public int GetBarrackLv()
    {
        // With no barrack, GetFunctionBuildingData returns null and GetBuildingLv turns that into
        // 0.
        return GetBuildingLv(GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Barrack));
    }

    // v1.0.2
    public int GetGuildLv()
    {
        // Same lookup as the barrack; a missing guild building yields 0.
        return GetBuildingLv(GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Guild));
    }

    ///////////////////////////////////////////////////////////////////////////////
    // buildingData的Data Access用函式
    public S_BuildingData GetBuildingData_Castle() { return buildingData[0]; }
    /// <summary>
    /// Castle and teleport sit at fixed keys 0 and 1; every other building is found by scanning
    /// template types.
    /// </summary>
    public S_BuildingData GetBuildingData_Teleport() { return buildingData[1]; }
    public S_BuildingData GetFunctionBuildingData(ENUM_UnitType type)
    {
        // Only types in the Barrack..FunctionEnd range are searched; any other type returns null
        // without scanning.
        if (!IsFunctionBuildingUnit(type))
            return null;

        // Returns the first building met during enumeration whose template type matches, so at
        // most one building per function type is expected.
        foreach (KeyValuePair<int, S_BuildingData> build in buildingData)
        {
            var unitTmp = GameDataDB.UnitDB.GetData(build.Value.tmpID);
            if (unitTmp == null)
                continue;

            if (unitTmp.Type == type)
                return build.Value;
        }

        return null;
    }

    ///////////////////////////////////////////////////////////////////////////////
    // combatHistoryData的Data Access用函式
    public S_CombatHistory GetCombatHistoryDef_ByCombatDBID(ulong combatDBID)
    {
        // Linear search by combatDBID over the defence history; null when no entry matches.
        foreach (KeyValuePair<int, S_CombatHistory> def in combatHistoryDef)
        {
            if (def.Value.combatDBID != combatDBID)
                continue;

            return def.Value;
        }

        return null;
    }

    // v1.0.2
    public S_ItemData GetItemData_ByItemDBFID(int itemDBFID)
    {
        // The stored itemDBFID is widened to long before comparing with the int argument; the
        // first matching entry wins.
        foreach (KeyValuePair<int, S_ItemData> newItem in itemData)
        {
            if ((long)newItem.Value.itemDBFID != itemDBFID)
                continue;

            return newItem.Value;
        }

        return null;
    }

    public S_PveLevelData GetPveLevelData_ByPos(int pos)
    {
        // Missing positions give null instead of letting the indexer fail.
        if (!pveLevelData.ContainsKey(pos))
            return null;

        return pveLevelData[pos];
    }

    public S_GodPower GetGodPower_ByPos(int pos)
    {
        // Positions outside 0..Count-1 give null; inside that range the position is used as the
        // key.
        if (pos < 0 || pos >= godPower.Count)
            return null;

        return godPower[pos];
    }

    public S_PvpRivalData GetPvpRivalData_ByPos(int pos)
    {
        // Same bounds rule as GetGodPower_ByPos, applied to the rival list.
        if (pos < 0 || pos >= pvpRivalData.Count)    // v3.5.0
            return null;

        return pvpRivalData[pos];
    }

    ///////////////////////////////////////////////////////////////////////////////
    // 資料重置

    // 重設mine sp time（delay）
    public void ResetBizData(int guid)
    {
        // 找出目標building, 並檢查是否是mine or factory
        S_BuildingData building = buildingData[guid];
        // Only mine/factory-range buildings are touched; a missing template or any other type
        // returns without change.
        if (building == null)
            return;

        S_Unit_Tmp unitTmp = GameDataDB.UnitDB.GetData(building.tmpID);
        if (unitTmp == null)
            return;
        if (!IsBizBuildingUnit(unitTmp.Type))
            return;

        // check state
        if (building.state == ENUM_BuildingState.ENUM_BuildingState_None
            || building.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
            return;
        if (building.state == ENUM_BuildingState.ENUM_BuildingState_Disable)
        {
            // A disabled business gets start time 1970-01-01, the same value this class uses
            // elsewhere to mean "not running".
            building.business.startTime = new DateTime(1970, 1, 1);
        }
        else if (building.state == ENUM_BuildingState.ENUM_BuildingState_Normal)
        {
            // A normal business restarts its timer from now, shifted by the server correction on
            // the next line so it matches server time.
            building.business.startTime = DateTime.UtcNow;
            building.business.startTime = building.business.startTime.Add(Project2App.instance.CorrectionTime);
        }
    }

    // setup mine/factory 的 location lv
    public void SetupBizLocationLv(S_BuildingData pBuilding)
    {
        // Writes the best map location level into the building's temp record; needs a temp record,
        // a mine/factory template and the Normal state, otherwise it returns without change.
        if (pBuilding == null)
            return;

        // (直接改) TempDB
        S_TempBuildingData tempBuilding = null;
        // TryGetValue leaves tempBuilding null when the guid has no temp record, which ends the
        // method.
        tempBuildingData.TryGetValue(pBuilding.guid, out tempBuilding);
        if (tempBuilding == null)
            return;

        // 確認是不是Res type
        S_Unit_Tmp unitTmp = GameDataDB.UnitDB.GetData(pBuilding.tmpID);
        if (unitTmp == null)
            return;
        if (!IsBizBuildingUnit(unitTmp.Type))
            return;

        // 確認是不是normal state
        if (pBuilding.state != ENUM_BuildingState.ENUM_BuildingState_Normal)
            return;

        // 取首個空間
        int initX = pBuilding.x - unitTmp.SpaceX + 1;
        // The building's (x, y) is its far corner, and the footprint extends SpaceX by SpaceY
        // cells back from it. With x=10, y=8, SpaceX=2, SpaceY=3 the scanned cells are columns
        // 9..10 and rows 6..8.
        int initY = pBuilding.y - unitTmp.SpaceY + 1;
        int fnlX = pBuilding.x;
        int fnlY = pBuilding.y;
        int lv_best = 0;

        S_MapLocationLv_Tmp locationLv = null;
        int indexY = 0;
        for (int i = initX; i <= fnlX; i++)
        {
            for (int t = initY; t <= fnlY; t++)
            {
                // Each MapLocationLvDB row is keyed by the column; columns without a row are
                // skipped.
                locationLv = GameDataDB.MapLocationLvDB.GetData(i);
                if (locationLv == null)
                    continue;

                // The row index is shifted down by two for each map expansion level above 1. With
                // mapExpandLv 3 and t=8 this gives 8 - 4 = 4.
                indexY = t - (baseRoleData.mapExpandLv - 1) * 2;
                // The Y table holds 64 entries, so shifted indexes outside 0..63 are ignored.
                if (indexY >= 64 || indexY < 0)
                    continue;

                if (locationLv.Y[indexY] <= lv_best)
                    continue;

                // Keeps the highest level found over the whole footprint.
                lv_best = locationLv.Y[indexY];
            }
        }

        // The stored level is capped at 5 and stays 0 when no footprint cell has a level.
        tempBuilding.locationLv = Math.Min(lv_best, 5);
    }

    /// <summary>
    /// Same footprint scan as SetupBizLocationLv for a position and template that need not be
    /// placed yet. It checks neither type nor state, and returns -1 only for an unknown template.
    /// </summary>
    public int GetBizLocationLv(int posX, int posY, int tmpID)
    {
        // 確認是不是Res type
        S_Unit_Tmp unitTmp = GameDataDB.UnitDB.GetData(tmpID);
        if (unitTmp == null)
            return -1;

        // 取首個空間
        int initX = posX - unitTmp.SpaceX + 1;
        int initY = posY - unitTmp.SpaceY + 1;
        int fnlX = posX;
        int fnlY = posY;
        int lv_best = 0;

        S_MapLocationLv_Tmp locationLv = null;
        int indexY = 0;
        for (int i = initX; i <= fnlX; i++)
        {
            for (int t = initY; t <= fnlY; t++)
            {
                locationLv = GameDataDB.MapLocationLvDB.GetData(i);
                if (locationLv == null)
                    continue;

                indexY = t - (baseRoleData.mapExpandLv - 1) * 2;
                if (indexY >= 64 || indexY < 0)
                    continue;

                if (locationLv.Y[indexY] <= lv_best)
                    continue;

                lv_best = locationLv.Y[indexY];
            }
        }

        // Capped at 5, and 0 when no cell in the footprint has a level.
        return Math.Min(lv_best, 5);
    }


    // v1.3.0 特殊工作模擬
    public int GetNewBuildingGUID_RefByHardLv(ENUM_AccountType type, S_Unit_Tmp orgTmp)
    {
        if (orgTmp == null) return orgTmp.GUID;
        // Picks a higher-level template of the same building line whose MaxHP reaches a target
        // raised by the PvE or event hard level; the original GUID is kept when no scaling
        // applies.
        int hard_Rate = 0;
        int hard_Param = 0;
        int hard_lv = 0;
        if (type == ENUM_AccountType.ENUM_AccountType_PVE)
        {
            // PvE hard level comes from this instance's tempRoleData, and a level of 0 or less
            // leaves the template unchanged.
            hard_lv = tempRoleData.pveHardLv;
            if (hard_lv <= 0)
                return orgTmp.GUID;
            S_Pve_Tmp pveTmp = GameDataDB.PveDB.GetData(tempRoleData.pveTmpID);
            if (pveTmp == null)
                return orgTmp.GUID;
            hard_Rate = pveTmp.HardRate;
            hard_Param = pveTmp.ParamBuilding;
        }
        else if (type == ENUM_AccountType.ENUM_AccountType_Event)
        {
            // The event hard level is read from the role data held by
            // Project2App.instance.roleSystem, not from this instance.
            hard_lv = Project2App.instance.roleSystem.GetRoleData().tempRoleData.eventHardLv;
            if (hard_lv <= 0)
                return orgTmp.GUID;
            S_Event_Tmp eventTmp = GetEventTmp();
            if (eventTmp == null)
                return orgTmp.GUID;
            hard_Rate = eventTmp.HardRate;
            hard_Param = eventTmp.ParamBuilding;
        }
        // HardRate is in thousandths, so 100 means +10% HP per hard level.
        float hp_Rate = (float)hard_Rate / 1000f;
        // Target HP = MaxHP * (1 + rate * lv) + param * lv. With MaxHP 1000, rate 0.1, lv 2 and
        // param 50: 1000 * 1.2 + 100 = 1300.
        float hp = (float)orgTmp.Attr.MaxHP * (1 + (hp_Rate * hard_lv)) + (hard_Param * hard_lv);
        int hp_int = (int)hp;
        int Guid_result = orgTmp.GUID;
        int org = orgTmp.GUID;
        int tmpLv = orgTmp.Level;
        // Assumes one building line uses consecutive GUIDs starting at level 1. For GUID 205 at
        // Level 5, start_i is 201, so level i maps to GUID 200 + i.
        int start_i = org - tmpLv + 1;  // exp
        // Walks levels above the current one up to 20 and stops at the first template with MaxHP
        // at or above the target, or where no template exists. A template already at level 20 or
        // above returns its own GUID.
        for (int i = tmpLv + 1; i <= 20; i++)
        {
            Guid_result = start_i + i - 1;
            S_Unit_Tmp tmp = GameDataDB.UnitDB.GetData(Guid_result);
            if (tmp == null)
                break;

            if (tmp.Attr.MaxHP < hp_int)
                continue;
            else
                break;
        }
        // The caller looks the returned GUID up again and stops if no template exists for it.
        return Guid_result;
    }

    ///////////////////////////////////////////////////////////////////////////////
    // [內含建築物data, teleport data, temp building data, temp employee data] 初始化, update設定

    public static float CalLocationLvPlus(int telePortLv, int locationLv)
    {
        // 傳送陣等級為1, 無綜合威力等級加成
        if (telePortLv <= 0 || locationLv <= 0)
            return 0.0f;

        // Returns 0 when either level is 0 or less, and also for teleport level 1.
        float plus = 0.0f;

        if (telePortLv > 1)
        {
            // With teleport 22 and location 3: 25 + 15 + 2 * 2.5 = 45. With teleport 5 and
            // location 1: 25 + 5 - 37.5 = -7.5, which is raised to 0 below.
            plus = 25 + 5 * locationLv + (telePortLv - 20) * 2.5f;

            // 綜合威力等級加成為0或正值
            if (plus < 0.0f)
                plus = 0.0f;
        }

        return plus;
    }

    // 依公民星等決定上限標準等級（星等*20，最大99）
    // 1.0.8
    public int GetCitizenMaxNormalLV(int tmpID)
    {
        // An unknown template gives 0.
        int max = 0;

        S_Citizen_Tmp citizenTmp = GameDataDB.CitizenDB.GetData(tmpID);
        if (citizenTmp == null)
            return max;

        max = citizenTmp.StarLV * 20;
        max = Math.Min(max, 99);
        // The lower bound keeps a negative star level at 0; star 5 gives 100, which is cut to 99
        // above.
        max = Math.Max(max, 0);

        return max;
    }

    // v1.0.3, 取可用公民人數
    public int GetCitizenCount()
    {
        int count = 0;

        foreach (KeyValuePair<int, S_CitizenData> citizen in citizenData)
        {
            // Entries with a negative tmpID are skipped, so only entries with tmpID 0 or more
            // count as citizens.
            if (citizen.Value.tmpID < 0)
                continue;

            count++;
        }
        return count;
    }

    // v1.0.3, 取剩餘公民空間
    public int GetCitizenRemainingSpace()
    {
        int max = GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_Citizen);
        int now = GetCitizenCount();
        // No lower bound: if more citizens exist than the current cap allows, the result is
        // negative.
        int space = max - now;
        return space;
    }



    // 衡量創造出的公民屬於（特強、超強、普通、病弱）哪種品質
    public static int CalCitizenQuility(int randValue)
    {
        // Values outside -20..20 match no band and keep the initial 0, the same result as the top
        // band; e.g. 10 gives 1 and -8 gives 3.
        int quantity = 0;

        // 數值範圍在15~20 特強 0
        if (randValue <= 20 && randValue >= 15)
        {
            quantity = 0;
        }
        // 數值範圍在7~14 超強 1
        else if (randValue <= 14 && randValue >= 7)
        {
            quantity = 1;
        }
        // 數值範圍在-6~6 普通 2
        else if (randValue <= 6 && randValue >= -6)
        {
            quantity = 2;
        }
        // 數值範圍在-20~-7 病弱 3
        else if (randValue <= -7 && randValue >= -20)
        {
            quantity = 3;
        }

        return quantity;
    }

    // 更新建築屬性值—主要造成延遲使用, 特殊建築保持每次重新load為TMP
    public void SetBuildAttr(int guid)
    {
        // Table must run before Final, because Final copies from the table block that Table fills.
        S_BuildingData buildingData = this.buildingData[guid];
        if (buildingData == null)
            return;

        SetBuildAttr_Table(buildingData);
        SetBuildAttr_Final(buildingData);
    }

    public void SetBuildAttr_Table(S_BuildingData buildingData)
    {
        if (buildingData == null)
            return;

        // Upgrading buildings use the template one GUID lower, which relies on consecutive GUIDs
        // per level.
        int index = buildingData.tmpID;
        // 正在升級的建築物採前一級的數值
        if (buildingData.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
            index--;

        S_Unit_Tmp unitTmp = GameDataDB.UnitDB.GetData(index);
        if (unitTmp == null)
            return;

        // v1.3.0 特殊工作模擬
        if (this.accountData.accountType == ENUM_AccountType.ENUM_AccountType_PVE
            || this.accountData.accountType == ENUM_AccountType.ENUM_AccountType_Event)
        {
            // PvE and event accounts may swap to a stronger template of the same line. A larger
            // GUID replaces both the template used here and the building's stored tmpID, so the
            // change lasts and GetBuildingLv later reports that level.
            int guid = GetNewBuildingGUID_RefByHardLv(this.accountData.accountType, unitTmp);
            if (guid > unitTmp.GUID)
            {
                unitTmp = GameDataDB.UnitDB.GetData(guid);
                if (unitTmp == null)
                    return;

                buildingData.tmpID = guid;
            }
        }

        // (直接改) TempDB
        S_BuildAttr buildAttr = this.tempBuildingData[buildingData.guid].buildAttr;
        // The temp record for the guid must exist; only a null buildAttr inside it is checked.
        if (buildAttr == null)
            return;

        // Each table stat is clamped at 0 so negative template values never reach combat.
        buildAttr.table.MaxHP = Math.Max(0, unitTmp.Attr.MaxHP);
        buildAttr.table.Attack = Math.Max(0, unitTmp.Attr.Attack);
        buildAttr.table.Defense = Math.Max(0, unitTmp.Attr.Defense);
        buildAttr.table.PhysicalAtk_Per = Math.Max(0, unitTmp.Attr.PhysicalAtk_Per);
        buildAttr.table.MagicAtk_Per = Math.Max(0, unitTmp.Attr.MagicAtk_Per);
        buildAttr.table.AirAtk_Per = Math.Max(0, unitTmp.Attr.AirAtk_Per);
        buildAttr.table.GroundAtk_Per = Math.Max(0, unitTmp.Attr.GroundAtk_Per);
        buildAttr.table.PhysicalDef_Per = Math.Max(0, unitTmp.Attr.PhysicalDef_Per);
        buildAttr.table.MagicDef_Per = Math.Max(0, unitTmp.Attr.MagicDef_Per);
        buildAttr.table.AirDef_Per = Math.Max(0, unitTmp.Attr.AirDef_Per);
        buildAttr.table.GroundDef_Per = Math.Max(0, unitTmp.Attr.GroundDef_Per);
        buildAttr.table.AttackSpeed = Math.Max(0.0f, unitTmp.Attr.AttackSpeed);
        buildAttr.table.MoveSpeed = Math.Max(0.0f, unitTmp.Attr.MoveSpeed);
        buildAttr.table.SightRange = Math.Max(0.0f, unitTmp.Attr.SightRange);
        buildAttr.table.AttackRangeMax = Math.Max(0.0f, unitTmp.Attr.AttackRangeMax);
        buildAttr.table.AttackRangeMin = Math.Max(0.0f, unitTmp.Attr.AttackRangeMin);
    }

    public void SetBuildAttr_Final(S_BuildingData buildingData)
    {
        if (buildingData == null)
            return;

        // (直接改) TempDB
        S_BuildAttr buildAttr = this.tempBuildingData[buildingData.guid].buildAttr;
        if (buildAttr == null)
            return;

        // The final block is currently a clamped copy of the table block with no bonuses added, so
        // it is only valid after SetBuildAttr_Table.
        buildAttr.final.maxHP = Math.Max(0, buildAttr.table.MaxHP);
        buildAttr.final.attack = Math.Max(0, buildAttr.table.Attack);
        buildAttr.final.defense = Math.Max(0, buildAttr.table.Defense);
        buildAttr.final.physicalAtk_Per = Math.Max(0, buildAttr.table.PhysicalAtk_Per);
        buildAttr.final.magicAtk_Per = Math.Max(0, buildAttr.table.MagicAtk_Per);
        buildAttr.final.airAtk_Per = Math.Max(0, buildAttr.table.AirAtk_Per);
        buildAttr.final.groundAtk_Per = Math.Max(0, buildAttr.table.GroundAtk_Per);
        buildAttr.final.physicalDef_Per = Math.Max(0, buildAttr.table.PhysicalDef_Per);
        buildAttr.final.magicDef_Per = Math.Max(0, buildAttr.table.MagicDef_Per);
        buildAttr.final.airDef_Per = Math.Max(0, buildAttr.table.AirDef_Per);
        buildAttr.final.groundDef_Per = Math.Max(0, buildAttr.table.GroundDef_Per);
        buildAttr.final.attackSpeed = Math.Max(0.0f, buildAttr.table.AttackSpeed);
        buildAttr.final.moveSpeed = Math.Max(0.0f, buildAttr.table.MoveSpeed);
        buildAttr.final.sightRange = Math.Max(0.0f, buildAttr.table.SightRange);
        buildAttr.final.attackRangeMax = Math.Max(0.0f, buildAttr.table.AttackRangeMax);
        buildAttr.final.attackRangeMin = Math.Max(0.0f, buildAttr.table.AttackRangeMin);
    }

    // 設定公民屬性值—主要會因為道具效果不同, 需延遲使用
    // 特殊公民保持每次重新load為TMP
    public void SetAllCitizenAttr(bool isEffectByBunker)
    {
        // Recomputes each temp citizen. Because SetCitizenAttr also resets hp to the new final
        // maxHP, every citizen ends at full health.
        foreach (KeyValuePair<int, S_TempCitizenData> citizen in tempCitizenData)
        {
            SetCitizenAttr(citizen.Key, isEffectByBunker);
            citizen.Value.hp = (int)citizen.Value.citizenAttr.final.maxHP;
        }
    }

    public void SetCitizenAttr(int guid, bool isEffectByBunker)
    {
        // Passes buff 0, so the rates come from whatever skill template 0 resolves to, or stay 1.0
        // when there is none.
        SetCitizenAttr_Table(citizenData[guid]);
        SetCitizenAttr_Final(citizenData[guid], 0, isEffectByBunker);

        // Current hp is set to the freshly computed maximum.
        tempCitizenData[guid].hp = (int)tempCitizenData[guid].citizenAttr.final.maxHP;
    }

    public void SetCitizenAttr_Table(S_CitizenData citizenData)
    {
        if (citizenData == null)
            return;

        // An unknown template, or a temp record with no attribute block, leaves the table block
        // unchanged.
        S_Citizen_Tmp citizenTmp = GameDataDB.CitizenDB.GetData(citizenData.tmpID);
        if (citizenTmp == null)
            return;

        // (直接改) TempDB
        S_CharAttr citizenAttr = this.tempCitizenData[citizenData.guid].citizenAttr;
        if (citizenAttr == null)
            return;

        // Attack, defense and max HP copied here are not what SetCitizenAttr_Final uses; the final
        // block takes those from citizenData.
        citizenAttr.table.MaxHP = Math.Max(0, citizenTmp.Attr.MaxHP);
        citizenAttr.table.Attack = Math.Max(0, citizenTmp.Attr.Attack);
        citizenAttr.table.Defense = Math.Max(0, citizenTmp.Attr.Defense);
        citizenAttr.table.PhysicalAtk_Per = Math.Max(0, citizenTmp.Attr.PhysicalAtk_Per);
        citizenAttr.table.MagicAtk_Per = Math.Max(0, citizenTmp.Attr.MagicAtk_Per);
        citizenAttr.table.AirAtk_Per = Math.Max(0, citizenTmp.Attr.AirAtk_Per);
        citizenAttr.table.GroundAtk_Per = Math.Max(0, citizenTmp.Attr.GroundAtk_Per);
        citizenAttr.table.PhysicalDef_Per = Math.Max(0, citizenTmp.Attr.PhysicalDef_Per);
        citizenAttr.table.MagicDef_Per = Math.Max(0, citizenTmp.Attr.MagicDef_Per);
        citizenAttr.table.AirDef_Per = Math.Max(0, citizenTmp.Attr.AirDef_Per);
        citizenAttr.table.GroundDef_Per = Math.Max(0, citizenTmp.Attr.GroundDef_Per);
        citizenAttr.table.AttackSpeed = Math.Max(0.0f, citizenTmp.Attr.AttackSpeed);
        citizenAttr.table.MoveSpeed = Math.Max(0.0f, citizenTmp.Attr.MoveSpeed);
        citizenAttr.table.SightRange = Math.Max(0.0f, citizenTmp.Attr.SightRange);
        citizenAttr.table.AttackRange = Math.Max(0.0f, citizenTmp.Attr.AttackRange);
        citizenAttr.table.Gold = Math.Max(0, citizenTmp.Attr.Gold);
        citizenAttr.table.SP = Math.Max(0, citizenTmp.Attr.SP);
    }

    // v1.3.0 特殊工作模擬
    public void AdjustAllCitizenData_RefByHardLv(ENUM_AccountType type)
    {
        // For PvE or event accounts, raises every citizen's normal level by hard param times hard
        // level. It may move a citizen to a higher-star template, then recomputes stored maxHP,
        // attack and defense; HardRate is not used here.
        int hard_Rate = 0;
        int hard_Param = 0;
        int hard_lv = 0;

        if (type == ENUM_AccountType.ENUM_AccountType_PVE)
        {
            // A hard level of 0 or less, or a missing PvE template, ends the method with no
            // change.
            hard_lv = tempRoleData.pveHardLv;

            if (hard_lv <= 0)
                return;
            // hard rate
            S_Pve_Tmp pveTmp = GameDataDB.PveDB.GetData(tempRoleData.pveTmpID);
            if (pveTmp == null)
                return;
            // hard param
            hard_Param = pveTmp.ParamCitizen;
        }
        else if (type == ENUM_AccountType.ENUM_AccountType_Event)
        {
            // As in GetNewBuildingGUID_RefByHardLv, the event hard level comes from the
            // roleSystem's role data.
            hard_lv = Project2App.instance.roleSystem.GetRoleData().tempRoleData.eventHardLv;

            if (hard_lv <= 0)
                return;
            // hard rate
            S_Event_Tmp eventTmp = GetEventTmp();
            if (eventTmp == null)
                return;
            // hard param
            hard_Param = eventTmp.ParamCitizen;
        }

        // new tmpID, normalLV, max hp, attack, def
        foreach (KeyValuePair<int, S_CitizenData> citizen in citizenData)
        {
            // For any other account type hard_lv stays 0, so no level rises and no citizen is
            // changed.
            S_Citizen_Tmp citizenTmp = GameDataDB.CitizenDB.GetData(citizen.Value.tmpID);

            if (citizenTmp == null)
                continue;

            int totalStarLv = citizenTmp.StarLV;
            // Counts how many higher-star templates follow at consecutive GUIDs, up to star 5.
            // From star 2 at GUID 52, if 53 and 54 exist but 55 does not, totalStarLv becomes 4.
            for (int i = citizenTmp.StarLV + 1; i < 6; i++)
            {
                var citizenTmp2 = GameDataDB.CitizenDB.GetData(citizenTmp.GUID + (i - citizenTmp.StarLV));
                if (citizenTmp2 == null)
                    break;

                totalStarLv++;
            }

            // Cap on normal level is 20 per reachable star and at most 99; totalStarLv 4 gives 80.
            int normalLv_up = Math.Min(totalStarLv * 20, 99);
            // With normalLV 30, param 5 and hard level 3: 30 + 15 = 45, kept because it is below
            // the cap of 80.
            int normalLv = citizen.Value.normalLV + hard_Param * hard_lv;
            normalLv = Math.Min(normalLv, normalLv_up);
            // Integer division gives the star a level belongs to: level 45 gives 1 + 2 = 3.
            int norLv_Rate = 1 + (normalLv / 20);
            int currentStarLv = citizenTmp.StarLV;

            // 超過最大星等表示還有後元素, 轉為取後元素
            if (norLv_Rate > currentStarLv)
            {
                // Star 2 needing star 3 moves to tmpID + 1, again relying on consecutive GUIDs per
                // star.
                int newTmpID = citizen.Value.tmpID + (norLv_Rate - citizenTmp.StarLV);
                citizenTmp = GameDataDB.CitizenDB.GetData(newTmpID);
                if (citizenTmp == null)
                    continue;

                // The new tmpID is stored, so the promotion lasts.
                citizen.Value.tmpID = newTmpID;
            }

            // Stats are rebuilt only when the level actually rose.
            if (normalLv > citizen.Value.normalLV)
            {
                int hpRateSum = 0;
                int atkRateSum = 0;
                int defRateSum = 0;
                // Sums intensify rows keyed StarLV * 100 + level for levels 1..normalLv-1, using
                // the possibly promoted star.
                for (int i = 1; i < normalLv; i++)
                {
                    var intensifyTmp = GameDataDB.IntensifyDB.GetData(citizenTmp.StarLV * 100 + i);
                    if (intensifyTmp == null)
                        continue;

                    hpRateSum += intensifyTmp.AddHP;
                    atkRateSum += intensifyTmp.AddAtk;
                    defRateSum += intensifyTmp.AddDef;
                }
                double multiply = 0;
                // The summed rate is averaged per level and compounded. An HP sum of 2200 over 44
                // levels gives 1.05^44, about 8.56, so a base MaxHP of 100 becomes 855.
                multiply = 1 + (float)hpRateSum / 1000f / (normalLv - 1);
                multiply = Math.Pow(multiply, normalLv - 1);
                // Each stat is rebuilt from the template base, not from the previous stored value.
                int final_hp = (int)((float)citizenTmp.Attr.MaxHP * multiply);

                multiply = 1 + (float)atkRateSum / 1000f / (normalLv - 1);
                multiply = Math.Pow(multiply, normalLv - 1);
                int final_atk = (int)((float)citizenTmp.Attr.Attack * multiply);

                multiply = 1 + (float)defRateSum / 1000f / (normalLv - 1);
                multiply = Math.Pow(multiply, normalLv - 1);
                int final_def = (int)((float)citizenTmp.Attr.Defense * multiply);

                // Level and the three stats are written back to citizenData, where
                // SetCitizenAttr_Final and _CitizenF_maxHP read them.
                citizen.Value.normalLV = normalLv;
                citizen.Value.maxHP = final_hp;
                citizen.Value.attack = final_atk;
                citizen.Value.defense = final_def;
            }
        }
    }

    //1.0.8
    public void SetCitizenAttr_Final(S_CitizenData citizenData, int buffID, bool isEffectByBunker)
    {
        if (citizenData == null)
            return;

        // Rates start at 1.0 and stay there when the buff has no skill template.
        double rate_Attack = 1.0f;
        double rate_Defense = 1.0f;
        double rate_AttackSpeed = 1.0f;
        double rate_MoveSpeed = 1.0f;

        S_Skill_Tmp skillTmp = GameDataDB.SkillDB.GetData(buffID);
        if (skillTmp != null)
        {
            // Skill effects are percentages added to 100: Effect_Attack 20 gives 1.2 and -30 gives
            // 0.7.
            rate_Attack = ((float)skillTmp.Effect_Attack + 100) / 100;
            rate_Defense = ((float)skillTmp.Effect_Defense + 100) / 100;
            rate_AttackSpeed = ((float)skillTmp.Effect_AttackSpeed + 100) / 100;
            rate_MoveSpeed = ((float)skillTmp.Effect_MoveSpeed + 100) / 100;
        }

        S_Citizen_Tmp citizenTmp = GameDataDB.CitizenDB.GetData(citizenData.tmpID);
        if (citizenTmp == null)
            return;

        // (直接改) TempDB
        S_CharAttr citizenAttr = this.tempCitizenData[citizenData.guid].citizenAttr;
        if (citizenAttr == null)
            return;

        //props
        citizenAttr.final.maxHP = Math.Max(0, _CitizenF_maxHP(citizenData, isEffectByBunker));            // 生命值與救護屋(v1.0.8)算式有關
        // Attack and defense start from the citizen's own stored values, scaled by the buff; the
        // percentage stats are copied from the table block.
        citizenAttr.final.attack = Math.Max(0, (citizenData.attack) * rate_Attack);
        citizenAttr.final.defense = Math.Max(0, (citizenData.defense) * rate_Defense);
        citizenAttr.final.physicalAtk_Per = Math.Max(0, citizenAttr.table.PhysicalAtk_Per);
        citizenAttr.final.magicAtk_Per = Math.Max(0, citizenAttr.table.MagicAtk_Per);
        citizenAttr.final.airAtk_Per = Math.Max(0, citizenAttr.table.AirAtk_Per);
        citizenAttr.final.groundAtk_Per = Math.Max(0, citizenAttr.table.GroundAtk_Per);
        citizenAttr.final.physicalDef_Per = Math.Max(0, citizenAttr.table.PhysicalDef_Per);
        citizenAttr.final.magicDef_Per = Math.Max(0, citizenAttr.table.MagicDef_Per);
        citizenAttr.final.airDef_Per = Math.Max(0, citizenAttr.table.AirDef_Per);
        citizenAttr.final.groundDef_Per = Math.Max(0, citizenAttr.table.GroundDef_Per);
        // Only attack speed and move speed take the buff; sight and attack range are copied
        // unchanged.
        citizenAttr.final.attackSpeed = Math.Max(0, citizenAttr.table.AttackSpeed * rate_AttackSpeed);
        citizenAttr.final.moveSpeed = Math.Max(0, citizenAttr.table.MoveSpeed * rate_MoveSpeed);
        citizenAttr.final.sightRange = Math.Max(0.0f, citizenAttr.table.SightRange);
        citizenAttr.final.attackRange = Math.Max(0.0f, citizenAttr.table.AttackRange);
        // general
        citizenAttr.final.gold = Math.Max(0, citizenData.gold);
        // Gold and SP come from the citizen record, not the template.
        citizenAttr.final.sp = Math.Max(0, citizenData.sp);


    }

    // v1.0.8 理應是在戰鬥地圖才需要計算該公民的最大生命，現在是只有遊走地圖不會被印出來，而進入戰鬥地圖才會再計算一次，如此違反直覺，應為此行為感到抱歉
    public int _CitizenF_maxHP(S_CitizenData citizenData, bool isEffectByBunker)
    {
        // A null citizen gives 0.
        if (citizenData == null)
            return 0;

        // Starts from the stored maxHP, not the template value.
        int value = citizenData.maxHP;
        // 有駐守防空洞才額外加值，並且會影響到受傷復原時間
        if (isEffectByBunker)
        {
            S_BuildingData tempBuildingData = null;
            // The bonus applies only when bunkerGUID names an existing building with a template:
            // maxHP 500 in a bunker whose template Attack is 120 gives 620.
            buildingData.TryGetValue(citizenData.bunkerGUID, out tempBuildingData);
            if (tempBuildingData != null)
            {
                var unitTmp = GameDataDB.UnitDB.GetData(tempBuildingData.tmpID);
                if (unitTmp != null)
                {
                    // 依防空洞攻擊力加值
                    int bonusByBunker = unitTmp.Attr.Attack;
                    value += bonusByBunker;
                }
            }
        }

        return value;
    }

    ///////////////////////////////////////////////////////////////////////////////
    // 計算戰鬥用屬性

    // 建築—攻擊力
    public int CalFinalAttack_Building(int guid, int skillTmpID, Boolean isGround)
    {
        // Any missing building, template, temp attribute block or skill gives 0.
        S_BuildingData buildingData = this.buildingData[guid];
        if (buildingData == null)
            return 0;

        var unitTmp = GameDataDB.UnitDB.GetData(buildingData.tmpID);
        if (unitTmp == null)
            return 0;

        S_BuildAttr buildAttr = this.tempBuildingData[buildingData.guid].buildAttr;
        if (buildAttr == null)
            return 0;

        // for Skill
        S_Skill_Tmp skillTmp = GameDataDB.SkillDB.GetData(skillTmpID);
        if (skillTmp == null)
            return 0;

        double per_baseAtk = 0;
        // Attack type comes from the building's template; a type other than physical or magic
        // leaves the base percentage at 0, so the result is 0.
        if (unitTmp.AttackType == ENUM_AttackType.ENUM_AttackType_Physical)
            per_baseAtk = buildAttr.final.physicalAtk_Per;
        else if (unitTmp.AttackType == ENUM_AttackType.ENUM_AttackType_Magic)
            per_baseAtk = buildAttr.final.magicAtk_Per;

        double per_groundAir = 0;
        if (isGround)
            per_groundAir = buildAttr.final.groundAtk_Per;
        else
            per_groundAir = buildAttr.final.airAtk_Per;

        // With attack 200, physical 150%, ground 100% and skill power 120: 200 * 1.5 * 1.0 * 1.2 =
        // 360, truncated to int.
        double finalAtk = buildAttr.final.attack * (per_baseAtk / 100.0f) * (per_groundAir / 100.0f) * (skillTmp.Effect_Power / 100.0f);

        return (int)finalAtk;
    }

    // 建築—防禦力
    public int CalFinalDefense_Building(int guid, int skillTmpID, Boolean isGround)
    {
        // The key is checked first, so an unknown guid gives 0.
        if (!this.buildingData.ContainsKey(guid))
            return 0;

        S_BuildingData buildingData = this.buildingData[guid];
        if (buildingData == null)
            return 0;

        var unitTmp = GameDataDB.UnitDB.GetData(buildingData.tmpID);
        if (unitTmp == null)
            return 0;

        S_BuildAttr buildAttr = this.tempBuildingData[buildingData.guid].buildAttr;
        if (buildAttr == null)
            return 0;

        // for Skill
        S_Skill_Tmp skillTmp = GameDataDB.SkillDB.GetData(skillTmpID);
        if (skillTmp == null)
            return 0;

        // 確認是物理還是魔法攻擊
        double per_baseDef = 0;
        // Physical or magic defense is chosen by the incoming skill's attack type, not the
        // building's.
        if (skillTmp.AttackType == ENUM_AttackType.ENUM_AttackType_Physical)
            per_baseDef = buildAttr.final.physicalDef_Per;
        else if (skillTmp.AttackType == ENUM_AttackType.ENUM_AttackType_Magic)
            per_baseDef = buildAttr.final.magicDef_Per;

        // 確認地面還是空中攻擊
        double per_groundAir = 0;
        if (isGround)
            per_groundAir = buildAttr.final.groundDef_Per;
        else                        // Air
            per_groundAir = buildAttr.final.airDef_Per;

        // Defense takes no skill power factor. With defense 300, magic 80% and air 50%: 300 * 0.8
        // * 0.5 = 120.
        double finalDef = buildAttr.final.defense * ((per_baseDef) / 100.0f) * ((per_groundAir) / 100.0f);

        return (int)finalDef;
    }

    // 陷阱—攻擊力
    public int CalFinalAttack_Trap(int guid, int skillTmpID, Boolean isGround)
    {
        // Trap values come straight from the trap template; traps have no temp attribute record.
        S_TrapData trapData = this.trapData[guid];
        if (trapData == null)
            return 0;

        S_Trap_Tmp trapTmp = GameDataDB.TrapDB.GetData(trapData.tmpID);
        if (trapTmp == null)
            return 0;

        // for Skill
        S_Skill_Tmp skillTmp = GameDataDB.SkillDB.GetData(skillTmpID);
        if (skillTmp == null)
            return 0;

        double per_baseAtk = 0;
        if (trapTmp.AttackType == ENUM_AttackType.ENUM_AttackType_Physical)
            per_baseAtk = trapTmp.PhysicalAtk_Per;
        else if (trapTmp.AttackType == ENUM_AttackType.ENUM_AttackType_Magic)
            per_baseAtk = trapTmp.MagicAtk_Per;

        double per_groundAir = 0;
        if (isGround)
            per_groundAir = trapTmp.GroundAtk_Per;
        else
            per_groundAir = trapTmp.AirAtk_Per;

        // Same product as the building attack, using template attack and percentages.
        double finalAtk = trapTmp.Attack * (per_baseAtk / 100.0f) * (per_groundAir / 100.0f) * (skillTmp.Effect_Power / 100.0f);

        return (int)finalAtk;
    }



    // 公民—攻擊力(1.0.8)
    public int CalFinalAttack_Citizen(int guid, int skillTmpID, Boolean isGround)
    {
        // The citizen and its temp record are both indexed by the same guid.
        S_CitizenData citizenData = this.citizenData[guid];
        if (citizenData == null)
            return 0;

        S_Citizen_Tmp citizenTmp = GameDataDB.CitizenDB.GetData(citizenData.tmpID);
        if (citizenTmp == null)
            return 0;

        S_CharAttr citizenAttr = this.tempCitizenData[guid].citizenAttr;
        if (citizenAttr == null)
            return 0;

        S_Skill_Tmp skillTmp = GameDataDB.SkillDB.GetData(skillTmpID);
        if (skillTmp == null)
            return 0;

        // 確認是物理還是魔法攻擊
        double per_baseAtk = 0;
        // The citizen template decides whether physical or magic attack percent applies.
        if (citizenTmp.AttackType == ENUM_AttackType.ENUM_AttackType_Physical)
            per_baseAtk = citizenAttr.final.physicalAtk_Per;
        else if (citizenTmp.AttackType == ENUM_AttackType.ENUM_AttackType_Magic)
            per_baseAtk = citizenAttr.final.magicAtk_Per;

        // 確認地面還是空中攻擊
        double per_groundAir = 0;
        if (isGround)
            per_groundAir = citizenAttr.final.groundAtk_Per;
        else
            per_groundAir = citizenAttr.final.airAtk_Per;

        // Same formula as the building attack, using the citizen's final block filled by
        // SetCitizenAttr_Final.
        double finalAtk = citizenAttr.final.attack * (per_baseAtk / 100.0f) * (per_groundAir / 100.0f) * (skillTmp.Effect_Power / 100.0f);

        return (int)finalAtk;
    }

    // 公民—防禦力(1.0.8)
    public int CalFinalDefense_Citizen(int guid, int skillTmpID, Boolean isGround)
    {
        S_CitizenData citizenData = this.citizenData[guid];
        if (citizenData == null)
            return 0;

        S_Citizen_Tmp citizenTmp = GameDataDB.CitizenDB.GetData(citizenData.tmpID);
        if (citizenTmp == null)
            return 0;

        S_CharAttr citizenAttr = this.tempCitizenData[guid].citizenAttr;
        if (citizenAttr == null)
            return 0;

        S_Skill_Tmp skillTmp = GameDataDB.SkillDB.GetData(skillTmpID);
        if (skillTmp == null)
            return 0;

        // 確認是物理還是魔法攻擊
        double per_baseDef = 0;
        // As with buildings, the attacker's skill type selects which defense percent applies.
        if (skillTmp.AttackType == ENUM_AttackType.ENUM_AttackType_Physical)
            per_baseDef = citizenAttr.final.physicalDef_Per;
        else if (skillTmp.AttackType == ENUM_AttackType.ENUM_AttackType_Magic)
            per_baseDef = citizenAttr.final.magicDef_Per;

        // 確認地面還是空中攻擊
        double per_groundAir = 0;
        if (isGround)
            per_groundAir = citizenAttr.final.groundDef_Per;
        else                        // Air
            per_groundAir = citizenAttr.final.airDef_Per;

        // No skill power factor, mirroring CalFinalDefense_Building.
        double finalDef = citizenAttr.final.defense * ((per_baseDef) / 100.0f) * ((per_groundAir) / 100.0f);

        return (int)finalDef;
    }

    public int CalDamage(int finalAttack, int finalDefense)
    {
        // Mitigation is def / (1000 + def): defense 500 gives one third, so attack 300 deals 200.
        // Defense 20000 would give 0.95, but the cap below holds it at 0.9, so attack 300 deals
        // 30.
        double finalDef_Rate = (double)finalDefense / (1000.0f + (double)finalDefense);
        finalDef_Rate = Math.Min((double)0.9f, finalDef_Rate); // v1.0.8 極限防禦為90%

        double final_Damage = (double)finalAttack * (1.0f - finalDef_Rate);
        // Any hit deals at least 1 damage.
        if (final_Damage < 1.0f)
            return 1;

        return ((int)final_Damage);
    }

    ///////////////////////////////////////////////////////////////////////////////
    // 兵營相關函式
    // 計算兵營內空位數
    public int CalEmptyBarrackPos()
    {
        int emptyCount = 0;

        int max = GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackSize);
        // Only the first max slots of barrackData.citizenGUID count, where -1 marks an empty slot.
        for (int i = 0; i < max; i++)
        {
            if (barrackData.citizenGUID[i] == -1)
                emptyCount++;
        }

        return emptyCount;
    }

    // 計算兵營內各公民累加後星等
    public int GetBarrackNowStarLv()
    {
        int starLv = 0;

        int max = GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackSize);
        for (int i = 0; i < max; i++)
        {
            // Empty slots and citizens that no longer exist or have no template add nothing.
            if (barrackData.citizenGUID[i] == -1)
                continue;

            S_CitizenData citizen = null;
            citizenData.TryGetValue(barrackData.citizenGUID[i], out citizen);
            if (citizen == null)
                continue;

            var citizenTmp = GameDataDB.CitizenDB.GetData(citizen.tmpID);
            if (citizenTmp == null)
                continue;

            // Stars of 6 or more count as 5, e.g. citizens of star 3, 5 and 6 sum to 13.
            int citizenStarLv = citizenTmp.StarLV;
            if (citizenStarLv >= 6)
                citizenStarLv = 5;

            starLv += citizenStarLv;
        }

        return starLv;
    }

    // 找尋citizenGUID於barrackData.citizenGUID內位置(若不存在citizenData則回傳-1)
    public int GetPosInBarrack(int citizenGUID)
    {
        // Existence is checked against the roleSystem's role data, but the slot search uses this
        // instance's barrack.
        if (!Project2App.instance.roleSystem.GetRoleData().citizenData.ContainsKey(citizenGUID))
            return -1;

        int max = GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackSize);
        // Scans at most 16 slots, the BarrackSize cap in GetResourceMaxNow, and stops early at the
        // current barrack size.
        for (int i = 0; i < 16; i++)
        {
            if (i >= max)
                return -1;

            if (barrackData.citizenGUID[i] == citizenGUID)
                return i;
        }

        return -1;
    }

    // 確認時間開啟關卡門檻
    public bool CheckPveOpenTime(S_Pve_Tmp pveTmp)
    {
        if (pveTmp == null)
            return false;

        // Server-adjusted now, compared with the template's begin and end times.
        DateTime curTime = DateTime.UtcNow;
        curTime = curTime.Add(Project2App.instance.CorrectionTime);

        // 無限定條件
        if (pveTmp.BeginTime == "-1" && pveTmp.EndTime == "-1")
            return true;

        // 不為無限定條件，確認時間
        if (pveTmp.BeginTime != "-1")
        {
            // The string "-1" means that side is unbounded, so a stage can have only a start or
            // only an end.
            DateTime beginTime = pveTmp.GetBeginTime();
            if (curTime < beginTime)
                return false;
        }

        if (pveTmp.EndTime != "-1")
        {
            DateTime endTime = pveTmp.GetEndTime();
            if (curTime > endTime)
                return false;
        }

        return true;
    }

    // 確認前置關卡門檻
    public bool CheckPveOpenCondition(S_Pve_Tmp pveTmp)
    {
        // Only Cond1 and Cond2 values from 0 to 99 count as prerequisite stage positions; any
        // other value is ignored.
        List<int> condList = new List<int>();
        condList.Clear();
        if (pveTmp.Cond1 >= 0 && pveTmp.Cond1 < 100)
            condList.Add(pveTmp.Cond1);
        if (pveTmp.Cond2 >= 0 && pveTmp.Cond2 < 100)
            condList.Add(pveTmp.Cond2);

        bool condBool = false;

        int pveCondCount = condList.Count;
        for (int i = 0; i < pveCondCount; i++)
        {
            int posCond = condList[i];
            condBool = false;
            // A prerequisite with no level data fails the whole check at once, whatever CondType
            // is.
            S_PveLevelData pveData = GetPveLevelData_ByPos(posCond);
            if (pveData == null)
                return false;

            // When the stage being opened has a GUID ending in 0, a prerequisite also passes if
            // its map's hard level is above 0; otherwise it needs a score of at least 1.
            int sGUID = pveTmp.GUID % 10;
            if (sGUID == 0)
            {
                // 關卡終點要檢查hardLv
                int hardLv = GetPveHardLv(posCond);
                if (hardLv > 0)
                    condBool = true;
                else if (pveData.score >= 1)
                    condBool = true;
            }
            else
            {
                if (pveData.score >= 1)
                    condBool = true;
            }

            // CondType 0 stops at the first passing condition (any); CondType 1 stops at the first
            // failing one (all).
            if (pveTmp.CondType == 0 && condBool)       // or
                break;
            if (pveTmp.CondType == 1 && !condBool)      // and
                break;
        }

        // The result is the last evaluated condition. With CondType 0, a failed first condition
        // and a passed second give true; with CondType 1 they give false. With no conditions the
        // stage is open.
        if (pveCondCount > 0 && !condBool)
            return false;

        return true;
    }

    // 確認物品開放時間
    public bool CheckSellTime(S_ItemMall_Tmp itemTmp)
    {
        if (itemTmp == null)
            return false;

        // Same open-ended schedule rule as CheckPveOpenTime, applied to shop items.
        DateTime curTime = DateTime.UtcNow;
        curTime = curTime.Add(Project2App.instance.CorrectionTime);

        // 無限定條件
        if (itemTmp.BeginTime == "-1" && itemTmp.EndTime == "-1")
            return true;

        // 不為無限定條件，確認時間
        if (itemTmp.BeginTime != "-1")
        {
            DateTime beginTime = itemTmp.GetBeginTime();
            if (curTime < beginTime)
                return false;
        }

        if (itemTmp.EndTime != "-1")
        {
            DateTime endTime = itemTmp.GetEndTime();
            if (curTime > endTime)
                return false;
        }

        return true;
    }

    // 計算可以購買的資源價格
    public static bool GetResourceBuyPrice(ENUM_ResourceBuyType type, int resCount, ref int price)
    {
        // Price comes from a table of up to 10 (Resource, Price) breakpoints; -1 ends the table.
        price = 0;
        if (type < ENUM_ResourceBuyType.ENUM_ResourceBuy_Time || type >= ENUM_ResourceBuyType.ENUM_ResourceBuy_Max)
            return false;

        if (resCount <= 0)
            return false;


        S_ResourceBuy_Tmp resourceBuy = GameDataDB.ResourceBuyDB.GetData((int)type);
        if (resourceBuy == null)
            return false;

        // 確認購買資源在哪個區間
        int i = 0;
        // Finds the first breakpoint whose Resource is at or above resCount. Reaching a -1 before
        // that means the amount is beyond the table, so the method fails.
        for (; i < 10; i++)
        {
            if (resourceBuy.Resource[i] == -1 || resourceBuy.Price[i] == -1)
                return false;

            if (resCount <= resourceBuy.Resource[i])
                break;
        }

        // i reaches 10 only when resCount exceeds all ten breakpoints.
        if (i == 10)
            return false;

        // Amounts up to the first breakpoint pay the flat first price.
        if (i == 0)
        {
            // 購買資源在第一區間
            price = resourceBuy.Price[i];
        }
        else
        {
            // Linear between breakpoints. With Resource 100 and 600, Price 10 and 60, and resCount
            // 350: 250 / (500 / 50) + 10 = 35.
            float temp = resCount - resourceBuy.Resource[i - 1];
            temp /= (resourceBuy.Resource[i] - resourceBuy.Resource[i - 1]) / (resourceBuy.Price[i] - resourceBuy.Price[i - 1]);
            temp += resourceBuy.Price[i - 1];

            price = (int)temp;
        }

        // A non-positive result counts as failure and resets price to 0.
        if (price <= 0)
        {
            // Error
            price = 0;
            return false;
        }

        return true;
    }

    // 神殿: 利用道具立即補滿所有空缺清單
    public bool CalPrice_GPFillInstantDone(ref int iPrice)
    {
        // Price of finishing the whole god-power queue at once: SP still needed plus remaining
        // time, each priced through GetResourceBuyPrice.
        iPrice = 0;

        int price_sp = 0;
        // The SP part is priced only when extra SP is needed; otherwise it adds 0.
        int need_sp = CalGPFillNeedSP();
        if (need_sp > 0)
        {
            bool isSucess = GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_SP, need_sp, ref price_sp);
            if (isSucess == false)
                return false;
        }

        int need_time = CalTotalGPCreateRemainTime(1);
        // No remaining time means nothing to rush, so the method fails.
        if (need_time <= 0)
            return false;

        int price_time = 0;
        bool isSucess2 = GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Time, need_time, ref price_time);
        if (isSucess2 == false)
            return false;

        // The sum is discounted by 25% and rounded up: 40 + 33 = 73 gives 54.75, charged as 55.
        float price_final = (float)(price_sp + price_time) * 0.75f;
        iPrice = (int)Mathf.Ceil(price_final);
        if (iPrice <= 0)
            // Error
            return false;

        return true;
    }

    // 神殿: 利用道具於單一欄抽選，其次之價格
    public static bool CalPrice_GPBuySingle(ref int iPrice, S_GodPower_Tmp pGodPowerTmp, int iTimes)
    {
        // The base is the bought price of the template's SP cost plus its creation time, and both
        // parts must be positive.
        if (pGodPowerTmp == null)
            return false;

        int price_sp = 0;
        bool isSucess = C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_SP, pGodPowerTmp.CreateCost, ref price_sp);
        if (isSucess == false || price_sp <= 0)
            return false;

        int price_time = 0;
        isSucess = C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Time, pGodPowerTmp.CreateTime, ref price_time);
        if (isSucess == false || price_time <= 0)
            return false;

        int price_base = price_sp + price_time;
        // 60% of the base, truncated (base 50 gives 30). It is passed with the base and iTimes to
        // MinoLinUtility.GetFibonacciNumber, and the result is capped at 999.
        int price_big = (int)(price_base * 0.6f);
        iPrice = MinoLinUtility.GetFibonacciNumber(price_big, price_base, iTimes);
        iPrice = Math.Min(iPrice, 999);

        if (iPrice <= 0)
            // Error
            return false;

        return true;
    }

    // 觀星用: 立即更新觀星列表
    public int CalIMPrice_RefreshPvpRivalList(S_ItemMall_Tmp pItemTmp)
    {
        if (pItemTmp == null)
            return 0;

        // The price grows with each refresh already bought: price 10 after 2 refreshes costs 10 *
        // 3 = 30.
        int price = (int)(pItemTmp.Price * (this.baseRoleData.refreshRivalListCount_IM + 1));

        return price;
    }

    // 神殿: 是否有進行製作中的GodPower
    public bool IsAnyGodPowerCreating()
    {
        foreach (KeyValuePair<int, S_GodPower> godPower in this.godPower)
        {
            // A createTime after 1970-01-01 marks an entry as in progress; CancelAllGPCreating
            // writes that date back to clear it.
            if (godPower.Value.createTime > new DateTime(1970, 1, 1))
                return true;
        }

        return false;
    }

    // 神殿: 是否有進行升級中的GodPower
    public bool IsAnyGodPowerUpgrading()
    {
        foreach (KeyValuePair<int, S_GodPower> godPower in this.godPower)
        {
            // Same sentinel date, applied to upgradeTime.
            if (godPower.Value.upgradeTime > new DateTime(1970, 1, 1))
                return true;
        }

        return false;
    }

    // 神殿: 取目前最新的創作order
    public int GetGPFreeCreateOrder()
    {
        // The next free queue number is one above the highest current order, so an empty queue
        // starts at 1.
        int order = 0;
        foreach (KeyValuePair<int, S_GodPower> godPower in this.godPower)
        {
            if (godPower.Value.createOrder > order)
                order = godPower.Value.createOrder;
        }

        return order + 1;
    }

    // 神殿: 刪除@order的現有GodPower資料，其次之level減少
    public void UpdateGPCreateOrder_CreateCancel(int order)
    {
        // Only orders 1..5 are accepted. The cancelled entry drops to 0 and later ones move up, so
        // orders 1, 2, 3 with 2 cancelled become 1, 0, 2.
        if (order < 1 || order > 5)
            return;

        foreach (KeyValuePair<int, S_GodPower> godPower in this.godPower)
        {
            if (godPower.Value.createOrder == order)
                godPower.Value.createOrder = 0;
            else if (godPower.Value.createOrder > order)
                godPower.Value.createOrder--;
        }
    }

    // 神殿: 神力創造完畢
    public void UpdateGPCreateOrder_CreateCompleted()
    {
        // Every queued entry moves up one; the finished head goes from 1 to 0. Call this once per
        // completion, or the order numbers drift.
        foreach (KeyValuePair<int, S_GodPower> godPower in this.godPower)
        {
            if (godPower.Value.createOrder > 0)
                godPower.Value.createOrder--;
        }
    }

    // 神殿: 找出目前創作order最優先的pos
    public int GetGPHighestCreateOrderPos()
    {
        // Returns the key of the entry with order 1, or -1 when nothing is queued.
        foreach (KeyValuePair<int, S_GodPower> godPower in this.godPower)
        {
            if (godPower.Value.createOrder == 1)
                return godPower.Key;
        }

        return -1;
    }

    // 神殿: 取消全部進行中
    public void CancelAllGPCreating()
    {
        foreach (KeyValuePair<int, S_GodPower> godPower in this.godPower)
        {
            // Clears the wait count, queue order and start time of every entry; nowCount is left
            // as is.
            godPower.Value.waitCount = 0;
            godPower.Value.createOrder = 0;
            godPower.Value.createTime = new DateTime(1970, 1, 1);
        }
    }


    // 神殿: 補滿所有空缺清單，總計要花費多少額外SP
    public int CalGPFillNeedSP()
    {
        // Without a temple there is nothing to fill, so the result is 0.
        S_BuildingData buildingData = GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Temple);
        if (buildingData == null)
            return 0;

        S_Unit_Tmp unitTmp = GameDataDB.UnitDB.GetData(buildingData.tmpID);
        if (unitTmp == null)
            return 0;

        S_GodPower gp = null;
        S_GodPower_Tmp gp_tmp = null;
        int i, iMaxNum, i_delta, iSum = 0;
        foreach (KeyValuePair<int, S_GodPower> kvpair in godPower)
        {
            // The template key is (position + 1) * 10 + level: position 2 at level 3 reads
            // template 33.
            i = (kvpair.Key + 1) * 10 + kvpair.Value.lv;
            gp_tmp = GameDataDB.GodPowerDB.GetData(i);
            if (gp_tmp == null)
                continue;

            // 神殿未開放該神力
            if (gp_tmp.EnableLv > GetBuildingLv(buildingData))
                continue;

            // MaxHeap is capped at 20. With MaxHeap 10, 3 waiting and 4 held, 3 more are needed,
            // costing 3 * CreateCost.
            iMaxNum = Math.Min(gp_tmp.MaxHeap, 20);
            i_delta = iMaxNum - kvpair.Value.waitCount - kvpair.Value.nowCount;                   // 變動值
            if (i_delta <= 0)
                continue;

            iSum += gp_tmp.CreateCost * i_delta;
        }

        return iSum;
    }

    // 神殿: 全部神力還需花費多少時間完成
    public int CalTotalGPCreateRemainTime(int type = 0)
    {
        // type 0 counts queued work (waitCount); type 1 counts what refilling every entry to its
        // cap would take. Other values give 0.
        if (type < 0 || type > 1)
            return 0;

        S_BuildingData buildingData = GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Temple);
        if (buildingData == null)
            return 0;

        S_Unit_Tmp unitTmp = GameDataDB.UnitDB.GetData(buildingData.tmpID);
        if (unitTmp == null)
            return 0;

        S_GodPower gp = null;
        S_GodPower_Tmp gp_tmp = null;

        // 取得當下時間
        DateTime curTime = DateTime.UtcNow;
        curTime = curTime.Add(Project2App.instance.CorrectionTime);
        TimeSpan delta_time = new TimeSpan();
        int i, iMaxNum, iSum1, iSum2, idelta;
        iSum2 = 0;

        // The remaining time of an in-progress entry is added under both types.
        foreach (KeyValuePair<int, S_GodPower> kvpair in godPower)
        {
            iSum1 = 0;
            idelta = 0;
            i = (kvpair.Key + 1) * 10 + kvpair.Value.lv;
            gp_tmp = GameDataDB.GodPowerDB.GetData(i);
            if (gp_tmp == null)
                continue;

            // 神殿未開放該神力
            if (gp_tmp.EnableLv > GetBuildingLv(buildingData))
                continue;

            // 正在進行: 已直接反應時間
            if (kvpair.Value.createTime > new DateTime(1970, 1, 1))
            {
                delta_time = curTime - kvpair.Value.createTime;
                // Remaining seconds of the running item, rounded up and floored at 0: CreateTime
                // 600 started 250.4 s ago leaves 349.
                iSum1 = Math.Max(0, gp_tmp.CreateTime - Mathf.CeilToInt((float)delta_time.TotalSeconds));
                iSum2 += iSum1;
            }

            // 還沒開始: 要另外計算為完成的資料數(waitCount與nowcount各為獨立，不會重複計算)

            if (type == 0)          // yet
            {
                // Each waiting item adds a full CreateTime, less one item when one is running,
                // because that one was counted above: 3 waiting with one running adds 2 *
                // CreateTime.
                if (kvpair.Value.waitCount >= 1)
                {
                    idelta = 0;
                    if (kvpair.Value.createTime > new DateTime(1970, 1, 1))
                        idelta = 1;

                    iSum2 += gp_tmp.CreateTime * (kvpair.Value.waitCount - idelta);
                }
            }
            else if (type == 1)     // start
            {
                // v0.1.8 使用fixed counting, 故waitCount不再動態變化; 原則上waitCount=count_done, now=count_proceed

                iMaxNum = Math.Min(gp_tmp.MaxHeap, 20);
                // Refill target is the capped MaxHeap minus nowCount, less the running item:
                // MaxHeap 10, 4 held and one running adds 5 * CreateTime. waitCount is not used
                // here.
                idelta = iMaxNum - kvpair.Value.nowCount;                               // 變動值
                if (kvpair.Value.createTime > new DateTime(1970, 1, 1))
                    idelta--;

                if (idelta <= 0)
                    continue;

                iSum2 += (gp_tmp.CreateTime * idelta);
            }

        }

        return iSum2;
    }

    ///////////////////////////////////////////////////////////////////////////////
    // get/set user state

    public bool IsFarmState()
    {
        // These state checks compare tempRoleData.gameState, which only one of them can match at a
        // time.
        return (tempRoleData.gameState == ENUM_RoleGameState.ENUM_RoleGameState_Farm);
    }

    public bool IsAttackState()
    {
        return (tempRoleData.gameState == ENUM_RoleGameState.ENUM_RoleGameState_Attack);
    }

    public bool IsDefenseState()
    {
        return (tempRoleData.gameState == ENUM_RoleGameState.ENUM_RoleGameState_Defense);
    }


    // 建築物相關函數
    public static bool IsBuildingUnit(ENUM_UnitType type)
    {
        // Each range test relies on the numeric order of the ENUM_UnitType members; a member
        // inserted between the bounds would change which group it belongs to.
        if (type >= ENUM_UnitType.ENUM_UnitType_Castle && type <= ENUM_UnitType.ENUM_UnitType_BuildingEnd)
            return true;
        else
            return false;
    }

    public static bool IsDefBuildingUnit(ENUM_UnitType type)
    {
        if (type >= ENUM_UnitType.ENUM_UnitType_Tower && type <= ENUM_UnitType.ENUM_UnitType_Rampart)
            return true;
        else
            return false;
    }

    public static bool IsFunctionBuildingUnit(ENUM_UnitType type)
    {
        if (type >= ENUM_UnitType.ENUM_UnitType_Barrack && type <= ENUM_UnitType.ENUM_UnitType_FunctionEnd)
            return true;
        else
            return false;
    }

    public static bool IsBizBuildingUnit(ENUM_UnitType type)
    {
        if (type >= ENUM_UnitType.ENUM_UnitType_Mine && type <= ENUM_UnitType.ENUM_UnitType_Factory)
            return true;
        else
            return false;
    }

    public static bool IsCanAssignCitizenBuildingUnit(ENUM_UnitType type)
    {
        // Citizens can be assigned to mine/factory-range buildings and to bunkers.
        if (IsBizBuildingUnit(type) || type == ENUM_UnitType.ENUM_UnitType_Bunker)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Any building-range type counts as upgradable.
    /// </summary>
    public static bool IsCanUpgradeUnit(ENUM_UnitType type)
    {
        return IsBuildingUnit(type);
    }

    // 尋找citizenGUID於pkDefCitizen內位置(若沒有找到則回傳-1)
    public int GetPosInPKAssign(int citizenGUID)
    {
        // Both the existence check and the search use the roleSystem's role data, not this
        // instance; the result is the defPos of the first matching entry.
        if (!Project2App.instance.roleSystem.GetRoleData().citizenData.ContainsKey(citizenGUID))
            return -1;

        foreach (KeyValuePair<int, S_PKDefCitizen> citizen in Project2App.instance.roleSystem.GetRoleData().pkDefCitizen)
        {
            if (citizen.Value.citizenGUID != citizenGUID)
                continue;
            return citizen.Value.defPos;
        }

        return -1;
    }

    // v1.0.2 檢查是否有空間可放物品
    public bool CheckItemSpace(S_ItemMall_Tmp itemTmp, int count)
    {
        if (itemTmp == null)
            return false;

        // The units added are count times the template's bundle Count, and they must be positive.
        int delta_count = count * itemTmp.Count;
        if (delta_count <= 0)
            return false;

        bool isFind = false;

        // An item not yet held needs a free entry, marked by itemDBFID ulong.MaxValue, or fewer
        // than 100 entries in total.
        S_ItemData item = GetItemData_ByItemDBFID(itemTmp.GUID);
        if (item == null)
        {
            // 是否有剩餘空間放物品?
            bool isFindSpace = false;
            foreach (KeyValuePair<int, S_ItemData> temp in itemData)
            {
                if (temp.Value.itemDBFID != ulong.MaxValue)
                    continue;

                isFindSpace = true;
                break;
            }

            if (isFindSpace == false && itemData.Count >= 100)
                return false;
        }
        else
        {
            // A held item must stay within MaxHeap: 95 held plus 2 bundles of 3 gives 101, which
            // fails a MaxHeap of 100.
            int fnl = delta_count + item.count;
            // check 是否超過單項最大持有量
            if (fnl > itemTmp.MaxHeap)
                return false;
        }

        return true;
    }

    public bool CheckItemEnough(int itemDBFID, int count)                 // v1.1.1
    {
        // Only item-type shop entries are checked, and count must be positive.
        S_ItemMall_Tmp itemTmp = GameDataDB.ItemMallDB.GetData(itemDBFID);
        if (itemTmp == null)
            return false;
        if (itemTmp.Type != ENUM_ItemMallType.ENUM_IMType_Item)
            return false;
        if (count <= 0)
            return false;
        S_ItemData item = GetItemData_ByItemDBFID(itemTmp.GUID);
        if (item == null)
            return false;

        // Passes when holding at least count; the check does not change the held amount.
        int curCount = item.count - count;
        if (curCount < 0)
            return false;

        return true;
    }

    // 取得各資源空間
    public int GetResourceMaxNow(ENUM_ResourceMaxType type)
    {
        // Index 0 makes GetResourceMaxTmp pick the row from the current castle or barrack level.
        return GetResourceMaxNow(type, 0);
    }

    public S_ResourceMax_Tmp GetResourceMaxTmp(ENUM_ResourceMaxType type, int index)
    {
        // An index of 0 or less picks the row from castle level (worker, citizen, road, friend) or
        // barrack level (barrack size and star level); other types give null. A positive index is
        // used directly as the row.
        if (index <= 0)
        {
            switch (type)
            {
                case ENUM_ResourceMaxType.ENUM_ResourceMax_Worker:
                case ENUM_ResourceMaxType.ENUM_ResourceMax_Citizen:
                case ENUM_ResourceMaxType.ENUM_ResourceMax_Road:
                case ENUM_ResourceMaxType.ENUM_ResourceMax_Friend:
                    index = GetCastleLv();
                    break;
                case ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackSize:
                case ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackStarLv:
                    index = GetBarrackLv();
                    break;
                default:
                    return null;
            }
        }
        return GameDataDB.ResourceMaxDB.GetData(index);
    }
    public int GetResourceMaxNow(ENUM_ResourceMaxType type, int index)
    {
        // A missing row or castle gives 0.
        S_ResourceMax_Tmp resMaxTmp = GetResourceMaxTmp(type, index);
        if(resMaxTmp == null)
            return 0;

        // The castle record holds the purchased space expansions added below.
        S_BuildingData buildingData = GetBuildingData_Castle();
        if(buildingData == null)
            return 0;
            
        int max = 0;

        // The Castle array is indexed by the enum value. Caps: worker 5, citizen 100, road 100,
        // barrack size 16, barrack star 150, friend 100; barrack size and friend take no
        // expansion. Table 30 citizens plus 10 expanded gives 40.
        switch (type)
        {
        case ENUM_ResourceMaxType.ENUM_ResourceMax_Worker:
                max = Math.Min(resMaxTmp.Castle[(int)type] + buildingData.castle.spaceExpand_Worker, 5);
            break;
        case ENUM_ResourceMaxType.ENUM_ResourceMax_Citizen:
                max = Math.Min(resMaxTmp.Castle[(int)type] + buildingData.castle.spaceExpand_Citizen, 100);
            break;
        case ENUM_ResourceMaxType.ENUM_ResourceMax_Road:
                max = Math.Min(resMaxTmp.Castle[(int)type] + buildingData.castle.spaceExpand_Road, 100);
            break;
        case ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackSize:
                max = Math.Min(resMaxTmp.Castle[(int)type], 16);
            break;
        case ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackStarLv:
                max = Math.Min(resMaxTmp.Castle[(int)type] + buildingData.castle.spaceExpand_BarrackStarLv, 150);
            break;
        case ENUM_ResourceMaxType.ENUM_ResourceMax_Friend:
            max = Math.Min(resMaxTmp.Castle[(int)type], 100);
            break;
        default:
            break;
        }
        return max;
    }

    public bool CheckSpaceExpand(ENUM_ResourceMaxType type, int count)
    {
        // Checks whether count more expansion can be bought: total bought must stay within the
        // row's ItemMall limit, and base plus bought within 0..absolute cap. Barrack size and
        // friend return false.
        S_ResourceMax_Tmp resMaxTmp = GetResourceMaxTmp(type, 0);
        if (resMaxTmp == null)
            return false;

        S_BuildingData buildingData = GetBuildingData_Castle();
        if (buildingData == null)
            return false;

        int org, spaceExpand, itemMax, absoluteMax;
        switch (type)
        {
            case ENUM_ResourceMaxType.ENUM_ResourceMax_Worker:
                org = resMaxTmp.Castle[(int)type];
                spaceExpand = buildingData.castle.spaceExpand_Worker;
                itemMax = resMaxTmp.ItemMall[(int)type];
                absoluteMax = 5;
                break;

            case ENUM_ResourceMaxType.ENUM_ResourceMax_Citizen:
                org = resMaxTmp.Castle[(int)type];
                spaceExpand = buildingData.castle.spaceExpand_Citizen;
                itemMax = resMaxTmp.ItemMall[(int)type];
                absoluteMax = 100;
                break;

            case ENUM_ResourceMaxType.ENUM_ResourceMax_Road:
                org = resMaxTmp.Castle[(int)type];
                spaceExpand = buildingData.castle.spaceExpand_Road;
                itemMax = resMaxTmp.ItemMall[(int)type];
                absoluteMax = 100;
                break;

            case ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackStarLv:
                org = resMaxTmp.Castle[(int)type];
                spaceExpand = buildingData.castle.spaceExpand_BarrackStarLv;
                itemMax = resMaxTmp.ItemMall[(int)type];
                absoluteMax = 150;
                break;
            default:
                return false;
        }

        // check道具擴充
        int fnl_expand = spaceExpand + count;
        // With 10 already bought, count 5 and an item limit of 20, the total of 15 passes.
        if (fnl_expand > itemMax)
            return false;

        // check絕對上限
        int fnl = org + fnl_expand;
        // Base 40 plus 15 bought gives 55, inside a cap of 100.
        if (fnl < 0 || fnl > absoluteMax)
            return false;

        return true;
    }

    // v1.0.2
    public int GetCombatInitialEnergy()
    {
        // Base energy is 24 and the shoe store's level is added; with no such building or template
        // the base is returned.
        int value = 24;

        S_BuildingData pFucBuildingData = GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_ShoeStore);
        if (pFucBuildingData == null)
            return value;

        S_Unit_Tmp pUnitTmp = GameDataDB.UnitDB.GetData(pFucBuildingData.tmpID);
        if (pUnitTmp == null)
            return value;

        // A shoe store at level 3 gives 27, and one in the middle of an upgrade counts one level
        // lower.
        value += GetBuildingLv(pFucBuildingData);

        return value;
    }

    // v1.0.6
    // 取pve關卡的hardlv
    public int GetPveHardLv(int tmpID)
    {
        // The map index is the tmpID divided by 10: stage 37 reads map 3. Maps 10 and above give
        // 0.
        int mapIndex = tmpID / 10;
        if (mapIndex >= 10)
            return 0;

        return pveData.hardLv[mapIndex];
    }
    public bool CheckCond_PveUpgradeHardLv(int mapIndex)
    {
        // Stages mapIndex * 10 + 0..7 must all exist and each have a score of at least 1.
        int posCur = mapIndex * 10;
        int sum = 0;
        S_PveLevelData pveData = null;

        // v2.1.2, end0不做判斷, end0=base case
        for (int i = 0; i < 8; i++)
        {
            pveData = GetPveLevelData_ByPos(posCur + i);
            if (pveData == null)
                return false;

            if (pveData.score < 1)
                return false;

            sum += pveData.score;
        }

        // The summed score must exceed 15: eight stages of 2 each (16) pass, and all 1s (8) fail.
        if (sum <= 15)
            return false;

        return true;
    }
    public int CalPveLootMax_Gold(S_Pve_Tmp pveTmp, int guid)
    {
        if (pveTmp == null)
            return 0;

        // The map's hard level scales the table bonus by 40% per level: GoldBonus_All 1000 at hard
        // level 2 gives 1800.
        int lv = GetPveHardLv(guid);
        float parameter = 0.4f;

        float temp = (float)pveTmp.GoldBonus_All * (1.0f + parameter * lv);

        return (int)temp;
    }
    public int CalPveLootMax_Gold_Biz(S_Pve_Tmp pveTmp, int guid)
    {
        if (pveTmp == null)
            return 0;

        // Same scaling applied to the business gold bonus.
        int lv = GetPveHardLv(guid);
        float parameter = 0.4f;

        float temp = (float)pveTmp.GoldBonus_Biz * (1.0f + parameter * lv);

        return (int)temp;
    }
    public int CalPveLootMax_SP(S_Pve_Tmp pveTmp, int guid)
    {
        if (pveTmp == null)
            return 0;

        // Same scaling applied to the SP bonus.
        int lv = GetPveHardLv(guid);
        float parameter = 0.4f;

        float temp = (float)pveTmp.SPBonus_All * (1.0f + parameter * lv);

        return (int)temp;
    }
    public int CalPveLootMax_SP_Biz(S_Pve_Tmp pveTmp, int guid)
    {
        if (pveTmp == null)
            return 0;

        // Same scaling applied to the business SP bonus.
        int lv = GetPveHardLv(guid);
        float parameter = 0.4f;

        float temp = (float)pveTmp.SPBonus_Biz * (1.0f + parameter * lv);

        return (int)temp;
    }

    // v3.2.0 event
    public int CalEventLootMax_Gold(S_Event_Tmp eventTmp, int progress)
    {
        if (eventTmp == null)
            return 0;

        // Negative progress counts as 0; progress 3 scales the bonus by 2.2.
        progress = Math.Max(0, progress);

        float parameter = 0.4f;

        float temp = (float)eventTmp.GoldBonus_All * (1.0f + parameter * progress);

        return (int)temp;
    }
    public int CalEventLootMax_SP(S_Event_Tmp eventTmp, int progress)
    {
        if (eventTmp == null)
            return 0;

        // Same clamp and 40%-per-step scaling for SP.
        progress = Math.Max(0, progress);

        float parameter = 0.4f;

        float temp = (float)eventTmp.SPBonus_All * (1.0f + parameter * progress);

        return (int)temp;
    }

    // v1.0.7
    public void DelExpireCombatHistory()
    {
        DateTime time_get;
        DateTime curTime = DateTime.UtcNow;
        curTime = curTime.Add(Project2App.instance.CorrectionTime);

        // Keys are gathered first and removed after the loop, so the collection is not changed
        // while it is being enumerated.
        List<int> pendingDelList = new List<int>();
        pendingDelList.Clear();

        foreach (KeyValuePair<int, S_CombatHistory> def in combatHistoryDef)
        {
            // Entries become removable one day after createTime, measured against server-adjusted
            // now.
            time_get = def.Value.createTime.AddDays(1);
            if (time_get <= curTime)
                pendingDelList.Add(def.Key);
        }

        foreach (int guid in pendingDelList)
            combatHistoryDef.Remove(guid);
    }

    public void LoginBonusUpdate(int reset)
    {
        // reset == 1 rebuilds the bonus data and flags the login reward GUI; progress is then
        // advanced, so a fresh cycle starts at 1.
        if (reset == 1)
        {
            ResetLoginBonusData();
            Singleton<GUILoginReward>.instance.SetShowUpdateMsg();
        }

        loginBonusData.progress++;
        // The GUI refresh follows the progress change so it shows the new value.
        Singleton<GUILoginReward>.instance.UpdateUI();
    }

    public void ResetLoginBonusData()
    {
        // Init runs first; the level snapshot and gift list below are then written over the
        // initialised data.
        loginBonusData.Init();

        // 基本資料
        loginBonusData.pvpLv = baseRoleData.pvpLv;

        // ction initial値
        loginBonusData.progress = 0;

        // giftBox
        int baseGUID = 70000 + (loginBonusData.pvpLv - 1) * 100;
        // Gift box IDs are six consecutive values per PvP level: pvpLv 3 gives 70200..70205.
        for (int i = 0; i < 6; i++)
        {
            loginBonusData.giftBoxTmpID[i] = baseGUID + i;
        }
    }

    #region 額外函式

    // 取玩家時區設定需要的每日幾點（小時抓整數）
    public int GetSpecHourByTimeZone()
    {
        // 回傳正負（9=+900, -6=-600）
        TimeZone myZone = TimeZone.CurrentTimeZone;
        // Only whole hours of the local UTC offset are used, so an offset of +5:30 shifts by 5.
        TimeSpan myUTC = myZone.GetUtcOffset(DateTime.Now);

        // 找出遊戲內的設定時區是多少（GMT+0）
        int targetHour = Project2App.instance.m_GameSysDailyResetHour;

        // 根據玩家時區TimeSpan差距做調整
        targetHour = targetHour + myUTC.Hours;

        // Wraps into 0..23: reset hour 20 at +9 gives 29, then 5; reset hour 2 at -6 gives -4,
        // then 20.
        if (targetHour < 0)
            targetHour = targetHour + 24;
        else
            targetHour = targetHour % 24;

        return targetHour;
    }

    // 公用：日期比較其間隔（小時為單位）有否跨specHour
    public static bool IsCrossSpecHour(DateTime time1, DateTime time2, int specHour)
    {
        // Hours outside 0..23 and equal times give false; otherwise the times are ordered so that
        // time1 is the earlier one.
        if (specHour < 0 || specHour > 23)
            return false;

        if (time1 == time2)
            return false;

        DateTime timeFnl;
        if (time1 > time2)
        {
            timeFnl = time1;
            time1 = time2;
            time2 = timeFnl;
        }

        timeFnl = time1;

        // Finds the first specHour after time1. At 10:30 with specHour 5 that is 05:00 the next
        // day, and the result is true only if time2 has reached it.
        if (time1.Hour >= specHour)
            timeFnl = timeFnl.AddDays(1);

        // Built from the date parts with a DateTimeKind of Unspecified, so the inputs are expected
        // to share one time basis.
        DateTime targetTime = new DateTime(timeFnl.Year, timeFnl.Month, timeFnl.Day, specHour, 0, 0);
        if (targetTime <= time2)
            return true;

        return false;
    }
    public static bool IsCrossMonthAndHour(DateTime time1, DateTime time2, int specHour)
    {
        if (specHour < 0 || specHour > 23)
            return false;

        if (time1 == time2)
            return false;

        DateTime timeFnl;
        if (time1 > time2)
        {
            timeFnl = time1;
            time1 = time2;
            time2 = timeFnl;
        }

        timeFnl = time1;

        // The target is day 1 at specHour. Unless time1 is on day 1 before that hour, the next
        // month is used: March 15 targets April 1.
        if (time1.Day != 1 || time1.Hour >= specHour)
            timeFnl = timeFnl.AddMonths(1);

        DateTime targetTime = new DateTime(timeFnl.Year, timeFnl.Month, 1, specHour, 0, 0);
        if (targetTime <= time2)
            return true;

        return false;
    }
    #endregion

    // UserGuide of flag
    public bool GetUserGuideFlag(int flagID)
    {
        // 0~31
        if (flagID >= 0 && flagID <= 31)
        {
            // Flags 0..31 live in userGuideFlag1 and 32..63 in userGuideFlag2; flag 35 is bit 3 of
            // the second field. Other ids read as false.
            if (((baseRoleData.userGuideFlag1 >> flagID) & 1) == 1)
                return true;
        }
        else if (flagID >= 32 && flagID <= 63)
        {
            flagID -= 32;
            if (((baseRoleData.userGuideFlag2 >> flagID) & 1) == 1)
                return true;
        }

        return false;
    }

    public void SetUserGuideFlag(int flagID, bool value)
    {
        // 0~31
        if (flagID >= 0 && flagID <= 31)
        {
            // Clears or sets one bit in the matching field; ids outside 0..63 are ignored.
            if (value == false)
                baseRoleData.userGuideFlag1 &= ~(1 << flagID);
            else
                baseRoleData.userGuideFlag1 |= (1 << flagID);
        }
        else if (flagID >= 32 && flagID <= 63)
        {
            flagID -= 32;
            if (value == false)
                baseRoleData.userGuideFlag2 &= ~(1 << flagID);
            else
                baseRoleData.userGuideFlag2 |= (1 << flagID);
        }
    }

    //v2.5.0
    public bool CheckHavePKDefCitizen()
    {
        // True as soon as any PK defence entry exists.
        if (this.pkDefCitizen.Count <= 0)
            return false;
        return true;
    }
    
    // v2.5.5
    public int GetPvpRivalListCD_ByCastleLv()
    {
        // 21600秒，對應為6小時
        return 21600;
    }

    public int GetSpecBuildingCount(S_Unit_Tmp unitTmp)
    {
        if (unitTmp == null)
            return 0;

        if(!IsBuildingUnit(unitTmp.Type))
            return 0;

        int count = 0;
        // Templates are grouped in blocks of 20 GUIDs: for unit GUID 45 (block 2), buildings with
        // tmpID 41 or 58 count and 60 does not. Non-building types give 0.
        int guid_size = unitTmp.GUID / 20;
        int tmpID_size;
        foreach (KeyValuePair<int, S_BuildingData> building in buildingData)
        {
            tmpID_size = building.Value.tmpID / 20;
            if (tmpID_size != guid_size)
                continue;
            count++;
        }

        return count;
    }

    public int GetDecoCount_ByTmpID(int tmpID)
    {
        int count = 0;

        foreach (KeyValuePair<int, S_DecoData> deco in decoData)
        {
            // Exact tmpID match, so different levels or variants are counted separately.
            if (deco.Value.tmpID == tmpID)
                count++;
        }

        return count;
    }

    public int GetTrapCount_ByTmpID(int tmpID)
    {
        int count = 0;

        foreach (KeyValuePair<int, S_TrapData> trap in trapData)
        {
            // Same exact-tmpID count for traps.
            if (trap.Value.tmpID == tmpID)
                count++;
        }

        return count;
    }


    // v3.2.0 event
    public S_Event_Tmp GetEventTmp()
    {
        // The event ID is the account-name text after the first underscore, parsed as an integer
        // and divided by 10, so a suffix of 123 gives event 12. With no underscore the whole name
        // is parsed, and non-numeric text makes Convert.ToInt32 throw.
        string eventDB = accountData.accountName.Substring(accountData.accountName.IndexOf("_") + 1);
        int eventId = Convert.ToInt32(eventDB) / 10;
        S_Event_Tmp eventTmp = GameDataDB.EventDB.GetData(eventId);
        return eventTmp;
    }
}
