/*
 * Sends combat requests to the server and handles the server's combat replies. Static methods
 * check local role state and send client-to-server packets; the instance handlers registered in
 * initServerHandler react to each reply. A live PvP fight runs PrepareCombat, then its result,
 * then per-building defense data, then SendCombatDataDone, which moves combatManager into
 * preparation; the FinishCombat reply uploads replay key data and ends the HUD fight. A replay
 * runs GetReplay, whose success sets combatManager.m_ReplayFlag to 1 and starts a cooldown, then a
 * ReplayData header, many ReplayKeyData frames and SendReplayDataDone, which clears the flag and
 * starts playback.
 */
using System;
using System.Collections.Generic;
using GameFramework;
using UnityEngine;
/// <summary>
/// Keeps no per-instance state of its own: handlers read and write the Project2App.instance
/// singletons, and the static helpers can be called without an instance.
/// </summary>
public class JsonSlot_Combat : BaseHandler
{
  /// <summary>
  /// Earliest UTC time at which GetReplay may send again. As a static DateTime it starts at
  /// DateTime.MinValue, so the first request is never blocked, and only SetReplayCDTime moves it
  /// forward.
  /// </summary>
  static DateTime m_ReplayCDTime;
  
  /// <summary>
  /// Passes the application to BaseHandler, which is expected to call initServerHandler so the
  /// listeners below get registered.
  /// </summary>
  public JsonSlot_Combat(NetGameApplication gameApplication)
      : base(gameApplication)
	{
  }

  /// <summary>
  /// Each registration pairs a server packet ID with the packet type and the handler that receives
  /// it as object. Every handler casts with `as` to the same type given here, so a changed type
  /// must be changed in both places or the handler gets null.
  /// </summary>
  protected override void initServerHandler()
  {
    registerServerListener(PacketID.ENUM_JSONPG_StoC_QuitCombatResult,
                           typeof(JSONPG_StoC_QuitCombatResult),
                           new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_QuitCombatResult));
    registerServerListener(PacketID.ENUM_JSONPG_StoC_RequestVerifyCombatData,
                           typeof(JSONPG_StoC_RequestVerifyCombatData),
                           new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_RequestVerifyCombatData));
    registerServerListener(PacketID.ENUM_JSONPG_StoC_GetReplayResult,
                           typeof(JSONPG_StoC_GetReplayResult),
                           new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_GetReplayResult));
    registerServerListener(PacketID.ENUM_JSONPG_StoC_ReplayData,
                           typeof(JSONPG_StoC_ReplayData),
                           new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_ReplayData));
    registerServerListener(PacketID.ENUM_JSONPG_StoC_ReplayKeyData,
                           typeof(JSONPG_StoC_ReplayKeyData),
                           new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_ReplayKeyData));
    registerServerListener(PacketID.ENUM_JSONPG_StoC_SendReplayDataDone,
                           typeof(JSONPG_StoC_SendReplayDataDone),
                           new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_SendReplayDataDone));
    registerServerListener(PacketID.ENUM_JSONPG_StoC_DefBuildingCombatData,
                           typeof(JSONPG_StoC_DefBuildingCombatData),
                           new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_DefBuildingCombatData));
    registerServerListener(PacketID.ENUM_JSONPG_StoC_SendCombatDataDone,
                           typeof(JSONPG_StoC_SendCombatDataDone),
                           new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_SendCombatDataDone));
    registerServerListener(PacketID.ENUM_JSONPG_StoC_RefreshPvpRivalListResult,
                           typeof(JSONPG_StoC_RefreshPvpRivalListResult),
                           new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_RefreshPvpRivalListResult));
    registerServerListener(PacketID.ENUM_JSONPG_StoC_GetCombatDefBonusResult,
                           typeof(JSONPG_StoC_GetCombatDefBonusResult),
                           new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_GetCombatDefBonusResult));
    registerServerListener(PacketID.ENUM_JSONPG_StoC_PrepareCombatResult,
                           typeof(JSONPG_StoC_PrepareCombatResult),
                           new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_PrepareCombatResult));
    registerServerListener(PacketID.ENUM_JSONPG_StoC_FinishCombatResult,
                           typeof(JSONPG_StoC_FinishCombatResult),
                           new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_FinishCombatResult));

  }
    
  /// <summary>
  /// Acts only on failure; a successful quit shows nothing and leaves all combat state alone.
  /// </summary>
  void _JSONPG_StoC_QuitCombatResult(object data)
  {
    JSONPG_StoC_QuitCombatResult packet = data as JSONPG_StoC_QuitCombatResult;

    if (packet.emResult != ENUM_QuitCombatResult.ENUM_QuitCombatRs_Success)
    {
      // The message is a fixed prefix string plus a format string filled with the numeric result
      // code, the pattern every error path in this class uses.
      string message = GameDataDB.StrID(7112) + string.Format(GameDataDB.StrID(7106), (int)packet.emResult);
      
      GUIMessageBox.instance.Show(message, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
      return;
    }
  }

  /// <summary>
  /// The server asks the client to prove its local unit stats. The reply echoes the packet's GUID
  /// and iRndCheckID, so the server can match the answer to its request. Verify types not covered
  /// by the switch get no reply at all.
  /// </summary>
  void _JSONPG_StoC_RequestVerifyCombatData(object data)
  {
    JSONPG_StoC_RequestVerifyCombatData packet = data as JSONPG_StoC_RequestVerifyCombatData;
    
    switch (packet.emType)
    {
    case ENUM_CombatVerifyType.ENUM_CVType_AtkCitizen:
      // Starts from a default-constructed table, so a GUID missing from the local data still gets
      // an answer, one carrying default attribute values.
      S_CharAttr_Table attackerCitizenAttr = new S_CharAttr_Table();
      S_TempCitizenData attackerTempCitizenData = null;
      // The attacker side is read from the player's own role data, while the defender cases below
      // read combatManager.DefenseSideRoleData.
      Project2App.instance.roleSystem.GetRoleData().tempCitizenData.TryGetValue(packet.iGUID, out attackerTempCitizenData);
      if (attackerTempCitizenData != null)
      {
        attackerCitizenAttr = attackerTempCitizenData.citizenAttr.table;
      }
      
      // The second argument 0 marks the attacker side; the defender citizen case sends 1 for the
      // same field.
      SendVerify_Citizen(
        Project2App.instance.combatManager.GetCombatData().combatMode,
        0,
        packet.iGUID,
        packet.iRndCheckID,
        attackerCitizenAttr);
      break;

    case ENUM_CombatVerifyType.ENUM_CVType_DefCitizen:
      S_CharAttr_Table defenderCitizenAttr = new S_CharAttr_Table();
      S_TempCitizenData defenderTempCitizenData = null;
      Project2App.instance.combatManager.DefenseSideRoleData.tempCitizenData.TryGetValue(packet.iGUID, out defenderTempCitizenData);
      if (defenderTempCitizenData != null)
      {
        defenderCitizenAttr = defenderTempCitizenData.citizenAttr.table;
      }
      
      SendVerify_Citizen(
        Project2App.instance.combatManager.GetCombatData().combatMode,
        1,
        packet.iGUID,
        packet.iRndCheckID,
        defenderCitizenAttr);
      break;

    case ENUM_CombatVerifyType.ENUM_CVType_DefBuilding:
      // Buildings use S_BuildAttr_Table and SendVerify_Building, because their attribute set
      // differs from citizens (a min and max attack range instead of a single one, and no gold or
      // SP).
      S_BuildAttr_Table defenderBuildingAttr = new S_BuildAttr_Table();
      S_TempBuildingData defenderTempBuildingData = null;
      Project2App.instance.combatManager.DefenseSideRoleData.tempBuildingData.TryGetValue(packet.iGUID, out defenderTempBuildingData);
      if (defenderTempBuildingData != null)
      {
        defenderBuildingAttr = defenderTempBuildingData.buildAttr.table;
      }
      
      SendVerify_Building(
        Project2App.instance.combatManager.GetCombatData().combatMode,
        packet.iGUID,
        packet.iRndCheckID,
        defenderBuildingAttr);
      break;
    }
  }

  /// <summary>
  /// The reply to GetReplay. On success it arms replay mode; the replay data itself follows in
  /// separate ReplayData, ReplayKeyData and SendReplayDataDone packets.
  /// </summary>
  void _JSONPG_StoC_GetReplayResult(object data)
  {
    JSONPG_StoC_GetReplayResult packet = data as JSONPG_StoC_GetReplayResult;
    // The wait dialog is closed before the result is checked, so it goes away on failure as well
    // as on success.
    GUIWaitServerResponse.instance.CloseEX();

    if (packet.emResult != ENUM_GetReplayResult.ENUM_GetReplayRs_Success)
    {
      string message = string.Empty;
      // A GetDataFail result gets its own message without a code; every other failure gets the
      // generic prefix plus the numeric code.
      if (packet.emResult == ENUM_GetReplayResult.ENUM_GetReplayRs_GetDataFail)
      {
        message = GameDataDB.StrID(7114);
      }
      else
      {
        message = GameDataDB.StrID(7113) + string.Format(GameDataDB.StrID(7106), (int)packet.emResult);
      }
      
      GUIMessageBox.instance.Show(message, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
      return;
    }

    // While this flag is 1, _JSONPG_StoC_DefBuildingCombatData stores building data into
    // ReplayData instead of the live combat; _JSONPG_StoC_SendReplayDataDone sets it back to 0.
    Project2App.instance.combatManager.m_ReplayFlag = 1;
    // The cooldown starts only after a successful reply, so failed or unanswered requests do not
    // block the next GetReplay.
    SetReplayCDTime();
  }

  /// <summary>
  /// Sets the cooldown end to now plus 10000 ms. For example, a success at 12:00:00 UTC makes
  /// GetReplay refuse until after 12:00:10.
  /// </summary>
  static void SetReplayCDTime()
  {
    m_ReplayCDTime = DateTime.UtcNow;
    m_ReplayCDTime = m_ReplayCDTime.AddMilliseconds(10000);
  }
  
  /// <summary>
  /// The header of a replay. It records the combat and both role IDs on combatManager and builds a
  /// fresh ReplayData. It must arrive before any ReplayKeyData packet, because it creates the
  /// key-frame list those packets append to.
  /// </summary>
  void _JSONPG_StoC_ReplayData(object data)
  {
    JSONPG_StoC_ReplayData packet = data as JSONPG_StoC_ReplayData;
    if (packet.CreateTime.Length == 0)
    {
      packet.CreateTime = "1900/01/01";
    }
    
    // UInt64.Parse throws on an empty or non-numeric string; unlike the PrepareCombat handler, no
    // "0" default is applied here first.
    Project2App.instance.combatManager.m_ReplayCombatDBID = UInt64.Parse(packet.uiCombatDBID);
    Project2App.instance.combatManager.m_ReplayRoleDBID_Atk = packet.iRoleDBID_Atk;
    Project2App.instance.combatManager.m_ReplayRoleDBID_Def = packet.iRoleDBID_Def;
    // CreateReplayData runs before any ReplayData field is assigned, so every value set below goes
    // onto the new object rather than onto data from a previous replay.
    Project2App.instance.combatManager.CreateReplayData();
    
    // A new PrepareCombatResult is created only to carry the defender's resource totals, iResGold
    // and iResSP, in the same place where a live fight keeps the real prepare packet.
    Project2App.instance.combatManager.ReplayData.pvpPrepareCombatResult = new JSONPG_StoC_PrepareCombatResult();
    Project2App.instance.combatManager.ReplayData.pvpPrepareCombatResult.iResGold = packet.iResGold;
    Project2App.instance.combatManager.ReplayData.pvpPrepareCombatResult.iResSP = packet.iResSP;
    
    // These are the final outcome figures of the recorded fight: gold and SP gained, star score
    // and damage percentage.
    Project2App.instance.combatManager.ReplayData.completeGold = packet.iGotGold;
    Project2App.instance.combatManager.ReplayData.completeSP = packet.iGotSP;
    Project2App.instance.combatManager.ReplayData.completeStar = packet.iScore;
    Project2App.instance.combatManager.ReplayData.completePercentage = packet.iDamagePercent;

    // The attacker gets name, level and experience values plus its starting energy, which is
    // stored on ReplayData rather than on the role data.
    Project2App.instance.combatManager.ReplayData.offenseSideBaseRoleData = new S_BaseRoleData();
    Project2App.instance.combatManager.ReplayData.offenseSideBaseRoleData.roleName = packet.strRoleName_Atk;
    Project2App.instance.combatManager.ReplayData.offenseSideDefaultEnergyPoint = packet.iInitEnergy_Atk;
    Project2App.instance.combatManager.ReplayData.offenseSideBaseRoleData.gameLv = packet.iGameLv_Atk;
    Project2App.instance.combatManager.ReplayData.offenseSideBaseRoleData.gameExp = packet.iGameExp_Atk;
    Project2App.instance.combatManager.ReplayData.offenseSideBaseRoleData.pvpLv  = packet.iPvpLv_Atk;
    Project2App.instance.combatManager.ReplayData.offenseSideBaseRoleData.pvpExp = packet.iPvpExp_Atk;

    // The defender record also carries the map expansion level, which the attacker record does
    // not.
    Project2App.instance.combatManager.ReplayData.defenseSideBaseRoleData = new S_BaseRoleData();
    Project2App.instance.combatManager.ReplayData.defenseSideBaseRoleData.roleName = packet.strRoleName_Def;
    Project2App.instance.combatManager.ReplayData.defenseSideBaseRoleData.mapExpandLv = packet.iMapExpandLv_Def;
    Project2App.instance.combatManager.ReplayData.defenseSideBaseRoleData.gameLv = packet.iGameLv_Def;
    Project2App.instance.combatManager.ReplayData.defenseSideBaseRoleData.gameExp = packet.iGameExp_Def;
    Project2App.instance.combatManager.ReplayData.defenseSideBaseRoleData.pvpLv = packet.iPvpLv_Def;
    Project2App.instance.combatManager.ReplayData.defenseSideBaseRoleData.pvpExp = packet.iPvpExp_Def;

    // Resetting the key list here means frames from an earlier replay are dropped before the new
    // frames arrive.
    Project2App.instance.combatManager.ReplayData.replayKeyData = new List<ReplayKeyData>();
  }

  /// <summary>
  /// Turns one recorded combat event into a ReplayKeyData and appends it to the current replay. It
  /// is the inverse of the static ReplayKeyData method, which writes the same fields and joins the
  /// targets with commas.
  /// </summary>
  void _JSONPG_StoC_ReplayKeyData(object data)
  {
    JSONPG_StoC_ReplayKeyData packet = data as JSONPG_StoC_ReplayKeyData;
    
    ReplayKeyData keyData = new ReplayKeyData();
    keyData.time = packet.fTime;
    // The integer from the wire is cast to the enum without a range check, so an unknown number
    // becomes an unnamed enum value.
    keyData.type = (ENUM_ReplayKeyType)packet.iType;
    keyData.guid = packet.iSourceID;
    keyData.spot = new Vector2(packet.fSpot_X, packet.fSpot_Y);
    keyData.direction = new Vector2(packet.fDir_X, packet.fDir_Y);
    // Splits strTargetID on commas, one ID per pass, cutting the consumed part off the front each
    // time. Example "4,7,9": the passes add 4 and then 7, and the remaining "9" is added in the
    // no-comma branch before the loop exits.
    while (true)
    {
      int result = packet.strTargetID.IndexOf(",");
      if (result == -1)
      {
        // An empty remainder adds nothing. So an empty string leaves targets null, and a trailing
        // comma such as "4," yields only [4].
        if (packet.strTargetID.Length > 0)
        {
          // The list is created on first use, so events with no targets keep targets as null
          // rather than an empty list, matching how ReplayKeyData treats null on the sending side.
          if (keyData.targets == null)
          {
            keyData.targets = new List<int>();
          }
          
          // Convert.ToInt32 throws FormatException for non-numeric text, for example an empty
          // piece between two commas in "4,,7".
          keyData.targets.Add(Convert.ToInt32(packet.strTargetID));
        }
        break;
      }

      if (keyData.targets == null)
      {
        keyData.targets = new List<int>();
      }
      
      keyData.targets.Add(Convert.ToInt32(packet.strTargetID.Substring(0, result)));
      // The packet's own string is overwritten as it is consumed, so once the loop ends the packet
      // no longer holds the original target list.
      packet.strTargetID = packet.strTargetID.Substring(result + 1);
    }

    Project2App.instance.combatManager.ReplayData.replayKeyData.Add(keyData);
  }

  /// <summary>
  /// The last replay packet. It leaves replay mode before starting playback, so building data
  /// arriving later goes to the live combat path again.
  /// </summary>
  void _JSONPG_StoC_SendReplayDataDone(object data)
  {
    JSONPG_StoC_SendReplayDataDone packet = data as JSONPG_StoC_SendReplayDataDone;

    Project2App.instance.combatManager.m_ReplayFlag = 0;
    Project2App.instance.combatManager.Replay(false);
  }
  
  /// <summary>
  /// The server sends one of these per defending building. The same packet serves both replays and
  /// live fights, and m_ReplayFlag decides which store receives it.
  /// </summary>
  void _JSONPG_StoC_DefBuildingCombatData(object data)
  {
    JSONPG_StoC_DefBuildingCombatData packet = data as JSONPG_StoC_DefBuildingCombatData;

    if (Project2App.instance.combatManager.m_ReplayFlag == 1)
    {
      S_BuildingCombatData newBuildingCombatData = new S_BuildingCombatData();
      newBuildingCombatData.guid = packet.iBuildingGUID;
      newBuildingCombatData.resGold = packet.iResGold;
      newBuildingCombatData.resSP = packet.iResSP;
      newBuildingCombatData.atkBonus = packet.iAtkBonus;
      
      // The replay building list is created lazily, so it stays null for a replay that sends no
      // building data.
      if (Project2App.instance.combatManager.ReplayData.defenseSideBuildingCombatData == null)
      {
        Project2App.instance.combatManager.ReplayData.defenseSideBuildingCombatData = new List<S_BuildingCombatData>();
      }
      Project2App.instance.combatManager.ReplayData.defenseSideBuildingCombatData.Add(newBuildingCombatData);
    }
    else
    {
      // Outside replay mode the values go to combatManager through AddBuildingCombatData_StoC,
      // which collects them before SendCombatDataDone arrives.
      Project2App.instance.combatManager.AddBuildingCombatData_StoC(packet.iBuildingGUID, packet.iResGold, packet.iResSP, packet.iAtkBonus);
    }
  }

  /// <summary>
  /// Marks the end of the defender data that follows a PrepareCombat reply, and moves the client on
  /// to either the preparation phase or a scene rebuild.
  /// </summary>
  void _JSONPG_StoC_SendCombatDataDone(object data)
  {
    GUIWaitServerResponse.instance.CloseEX();
    JSONPG_StoC_SendCombatDataDone packet = data as JSONPG_StoC_SendCombatDataDone;
    
    // A reply for a different defender than the current combat data is ignored, so a late answer
    // for an earlier rival does not start a scene.
    if (packet.iDefRoleDBID == Project2App.instance.combatManager.GetCombatData().defRoleDBID)
    {
      if (Project2App.instance.combatManager.GetCombatData().combatMode == ENUM_CombatSysType.ENUM_CombatSys_Event)
      {
        // Event-mode fights first rescale all defender citizens by difficulty level under the PVE
        // account type; this must happen before SetAllCitizenAttr so the final attributes include
        // it.
        Project2App.instance.combatManager.DefenseSideRoleData.AdjustAllCitizenData_RefByHardLv(ENUM_AccountType.ENUM_AccountType_PVE);
      }
      
      Project2App.instance.combatManager.DefenseSideRoleData.SetAllCitizenAttr(true);
      
      // Only a real attack whose data was kept (isPreview false and NeedReload false) goes
      // straight to SwitchToPrepare. A preview, or an attack whose data was rebuilt because the
      // rival's logout time changed, goes through PrepareCombatScene.
      if (Project2App.instance.combatManager.GetCombatData().isPreview == false && !Project2App.instance.combatManager.NeedReload)
      {
        Project2App.instance.combatManager.SwitchToPrepare();
      }
      else
      {
        Project2App.instance.combatManager.PrepareCombatScene();
      }
    }
  }

  /// <summary>
  /// The reply to RefreshPvpRivalList. Two known failures get their own messages; any other failure
  /// gets the generic prefix with its numeric code.
  /// </summary>
  void _JSONPG_StoC_RefreshPvpRivalListResult(object data)
  {
    JSONPG_StoC_RefreshPvpRivalListResult packet = data as JSONPG_StoC_RefreshPvpRivalListResult;

    GUIWaitServerResponse.instance.CloseEX();
    
    if (packet.emResult != ENUM_RefreshPvpRivalListResult.ENUM_RefreshPvpRivalListRs_Success)
    {
      string message = string.Empty;
      
      switch (packet.emResult)
      {
      case ENUM_RefreshPvpRivalListResult.ENUM_RefreshPvpRivalListRs_SysShutdown:
        message = GameDataDB.StrID(7116);
        break;

      case ENUM_RefreshPvpRivalListResult.ENUM_RefreshPvpRivalListRs_SysReset:
        message = GameDataDB.StrID(7117);
        break;

      default:
        message = GameDataDB.StrID(7115) + string.Format(GameDataDB.StrID(7106), (int)packet.emResult);
        break;
      }
      
      GUIMessageBox.instance.Show(message, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
      return;
    }
    
    // On success the refresh flag is cleared, every rival slot is rebuilt and the refresh button
    // is updated, in that order.
    GUIPVP.instance.ResetRefreshingFlag();
    GUIPVP.instance.CreateAllSlot(false);
    GUIPVP.instance.UpdateRefreshButton();
    
    // An analytics event named RefreshPvP is reported, with the player's game level passed as a
    // string value under the key "Level".
    Dictionary<string, object> dic = new Dictionary<string, object>();
    dic.Add("Level", Project2App.instance.roleSystem.GetRoleData().baseRoleData.gameLv.ToString());
    Project2App.instance.m_TalkingDataManager.OnEvent("RefreshPvP", dic);
  }

  /// <summary>
  /// The reply to GetCombatDefBonus. On success it marks the matching defense history entry as
  /// claimed and saves it.
  /// </summary>
  void _JSONPG_StoC_GetCombatDefBonusResult(object data)
  {
    JSONPG_StoC_GetCombatDefBonusResult packet = data as JSONPG_StoC_GetCombatDefBonusResult;

    GUIWaitServerResponse.instance.CloseEX();
    
    if (packet.emResult != ENUM_GetCombatDefBonusResult.ENUM_GetCombatDefBonusRs_Success)
    {
      string message = GameDataDB.StrID(7118) + string.Format(GameDataDB.StrID(7106), (int)packet.emResult);
      
      GUIMessageBox.instance.Show(message, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
      return;
    }

    GUIMessage.instance.GetDefBonusSuccess();
    
    // The packet's combat ID arrives as a string and is parsed back to the UInt64 key used by the
    // role's defense history.
    S_CombatHistory combatHistory = Project2App.instance.roleSystem.GetRoleData().GetCombatHistoryDef_ByCombatDBID(UInt64.Parse(packet.uiCombatDBID));
    // A missing history entry ends the handler quietly; the success notice above has already been
    // shown by then.
    if (combatHistory == null)
    {
      return;
    }

    // Setting bonusTmpID to -1 is what makes GetCombatDefBonus refuse a second claim for this
    // combat, because it rejects any value below 0.
    combatHistory.bonusTmpID = -1;
    Project2App.instance.m_GameDataManager.SaveData();
  }

  /// <summary>
  /// Handles the server's answer to PrepareCombat. iType 0 is a preview that (re)builds combat
  /// data; iType 1 is the real attack, which rebuilds only when the rival's last logout time
  /// differs from the one seen at preview.
  /// </summary>
  void _JSONPG_StoC_PrepareCombatResult(object data)
  {
    JSONPG_StoC_PrepareCombatResult packet = data as JSONPG_StoC_PrepareCombatResult;
    // Empty strings are replaced before parsing because DateTime.Parse and UInt64.Parse throw on
    // empty input; the combat ID default also covers the revenge path in the failure branch.
    if (packet.CreateTime.Length == 0)
    {
      packet.CreateTime = "1900/01/01";
    }

    if (packet.uiCombatDBID.Length == 0)
    {
      packet.uiCombatDBID = "0";
    }

    if (packet.emResult == ENUM_PrepareCombatResult.ENUM_PrepareCombatRs_Success)
    {
      S_CombatData combatData = new S_CombatData();
      combatData.combatDBID = UInt64.Parse(packet.uiCombatDBID);
      combatData.mode = packet.emMode;
      combatData.rivalPos = packet.iRivalPos;
      combatData.atkRoleDBID = packet.iAtkRoleDBID;
      combatData.resGold = packet.iResGold;
      combatData.resSP = packet.iResSP;
      combatData.createTime = DateTime.Parse(packet.CreateTime);
      combatData.totalBuildingHP = packet.iTotalBuildingHP;
      combatData.checkLV = packet.iCheckLV;
      combatData.defRoleDBID = packet.iDefRoleDBID;
      combatData.defGName = packet.strDefGName;
      combatData.defGIcon1 = packet.iDefGIcon1;
      combatData.defGIcon2 = packet.iDefGIcon2;
      combatData.defGIcon3 = packet.iDefGIcon3;
      // The combat mode is always set to Pvp here, whatever emMode the server sent; emMode is
      // stored separately in mode.
      combatData.combatMode = ENUM_CombatSysType.ENUM_CombatSys_Pvp;

      if (packet.iType == 0)
      {
        combatData.isPreview = true;

        // ExitCombat runs before InitCombatData so the previous combat is torn down before the new
        // data takes its place.
        Project2App.instance.combatManager.ExitCombat();
        Project2App.instance.combatManager.InitCombatData(combatData, false);
        // The whole packet is kept on ReplayData, so later code can read the resource totals and
        // other prepare details from there.
        Project2App.instance.combatManager.ReplayData.pvpPrepareCombatResult = packet;

        // The logout time is remembered here so the iType 1 reply can tell whether the rival has
        // been online since the preview.
        Project2App.instance.combatManager.RivalLastLogoutTime = packet.uiLastLogoutTime;
      }
      else if (packet.iType == 1)
      {
        // This pairs with SetItemMallPointTransfer, which PrepareCombat calls when it sends the
        // request.
        Singleton<GUIWaitServerResponse>.instance.LogItemMallPointTransfer(2403);
        
        combatData.isPreview = false;

        // Example: the preview stored a logout time of 1000 and the attack reply carries 1200. The
        // data is rebuilt and NeedReload becomes true, so SendCombatDataDone goes through
        // PrepareCombatScene rather than SwitchToPrepare.
        if (Project2App.instance.combatManager.RivalLastLogoutTime != packet.uiLastLogoutTime)
        {
          Project2App.instance.combatManager.ExitCombat();
          Project2App.instance.combatManager.InitCombatData(combatData, false);
          Project2App.instance.combatManager.ReplayData.pvpPrepareCombatResult = packet;

          Project2App.instance.combatManager.NeedReload = true;
        }
        else
        {
          Project2App.instance.combatManager.NeedReload = false;

          // When the rival is unchanged the preview's combat data is reused; only its preview flag
          // is cleared.
          Project2App.instance.combatManager.GetCombatData().isPreview = false;
        }
      }
    }
    else
    {
      // On failure the wait dialog is closed and the HUD fight button is enabled again, so the
      // player can retry.
      GUIWaitServerResponse.instance.CloseEX();
      Debug.LogWarning(packet.emResult.ToString());
      
      // GUIHUDFight.instance is checked for null because this reply can arrive when no fight HUD
      // exists.
      if (GUIHUDFight.instance != null)
      {
        GUIHUDFight.instance.m_FightButton.enabled = true;
      }
      
      string message = string.Empty;
      
      switch (packet.emResult)
      {
      case ENUM_PrepareCombatResult.ENUM_PrepareCombatRs_SysShutdown:
        message = GameDataDB.StrID(7125);
        break;

      case ENUM_PrepareCombatResult.ENUM_PrepareCombatRs_SysReset:
        message = GameDataDB.StrID(7126);
        break;
        
      case ENUM_PrepareCombatResult.ENUM_PrepareCombatRs_InvalidRival_Online:
        message = GameDataDB.StrID(161);
        break;

      case ENUM_PrepareCombatResult.ENUM_PrepareCombatRs_InvalidRival_BeAttack:
        message = GameDataDB.StrID(162);
        break;
        
      case ENUM_PrepareCombatResult.ENUM_PrepareCombatRs_InvalidRival_Protect:
        message = GameDataDB.StrID(163);
        break;

      case ENUM_PrepareCombatResult.ENUM_PrepareCombatRs_Sec_RivalMiss_Normal:
        message = GameDataDB.StrID(7120);
        break;

      case ENUM_PrepareCombatResult.ENUM_PrepareCombatRs_RevengeFail:
        message = GameDataDB.StrID(1712);
        break;

      case ENUM_PrepareCombatResult.ENUM_PrepareCombatRs_Sec_RivalMiss_Revenge:
        message = GameDataDB.StrID(7121);
        break;

      case ENUM_PrepareCombatResult.ENUM_PrepareCombatRs_Sec_LoadRivalRoleError:
        message = GameDataDB.StrID(7122);
        break;

      default:
        message = GameDataDB.StrID(7119);
        break;
      }
      
      // Both revenge failures mark the defense history entry as revenged and persist it, so a
      // later revenge PrepareCombat on the same combat is refused by the flag.Revenge check.
      if (packet.emResult == ENUM_PrepareCombatResult.ENUM_PrepareCombatRs_RevengeFail ||
          packet.emResult == ENUM_PrepareCombatResult.ENUM_PrepareCombatRs_Sec_RivalMiss_Revenge)
      {
        Project2App.instance.m_CombatHistoryManager.SetDefHistoryRevenged(UInt64.Parse(packet.uiCombatDBID));
        Project2App.instance.m_CombatHistoryManager.SaveDataToGameData();
        Project2App.instance.m_GameDataManager.SaveData();

        // The defense list is refreshed only when the message window has woken and its object is
        // active in the hierarchy.
        if (GUIMessage.m_IsAwake && GUIMessage.instance.gameObject.activeInHierarchy)
        {
          GUIMessage.instance.m_DefenseDynamicListController.RefreshAllListObject();
        }
      }
      
      // Only result codes from 10 through 25 inclusive get the numeric code appended. For example,
      // 12 adds the formatted code 12, while 9 or 26 show the message alone.
      if ((int)packet.emResult >= 10 &&
          (int)packet.emResult <= 25)
      {
        message += string.Format(GameDataDB.StrID(7106), (int)packet.emResult);
      }
      
      GUIMessageBox.instance.Show(message, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
      
      // The rival slots are rebuilt after the message box is shown, and only if the PvP window
      // exists and is active.
      if (GUIPVP.m_IsAwake && GUIPVP.instance.gameObject.activeInHierarchy)
      {
        GUIPVP.instance.CreateAllSlot(false);
      }
    }
  }

  /// <summary>
  /// Runs only while the map is in combat mode; in any other mode the reply does nothing beyond
  /// closing the wait dialog.
  /// </summary>
  void _JSONPG_StoC_FinishCombatResult(object data)
  {
    GUIWaitServerResponse.instance.CloseEX();
    JSONPG_StoC_FinishCombatResult packet = data as JSONPG_StoC_FinishCombatResult;

    if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Combat)
    {
      if (packet.emResult != ENUM_FinishCombatResult.ENUM_FinishCombatRs_Success)
      {
        string message = GameDataDB.StrID(7123) + string.Format(GameDataDB.StrID(7106), (int)packet.emResult);
        
        GUIMessageBox.instance.Show(message, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
      }

      // Replay key data is uploaded only after a successful finish, keyed by the combat ID the
      // server returns.
      if (packet.emResult == ENUM_FinishCombatResult.ENUM_FinishCombatRs_Success)
      {
        Project2App.instance.combatManager.SendReplayKeyData(packet.uiCombatDBID);
      }
      
      // The fight is ended whether the finish succeeded or failed.
      GUIHUDFight.instance.EndCombat();
    }
  }

  /// <summary>
  /// Like most request helpers below, it refuses to send unless the role is in attack state, shows
  /// a debug message and returns false; true means only that the packet was handed to
  /// SwdServerService.send.
  /// </summary>
  public static bool StartCombat(ENUM_CombatSysType combatSysType)
  {
    if (!Project2App.instance.roleSystem.GetRoleData().IsAttackState())
    {
      GUIMessageBox.instance.DebugShow("狀態不正確", "JSONPG_CtoS_StartCombat Failed!");
      return false;
    }

    SwdServerService.send(new JSONPG_CtoS_StartCombat
                         {
                           emCombatSysType = combatSysType
                         });
    return true;
  }

  /// <summary>
  /// The citizen GUID array is sent as given; nothing is checked or changed on the client side.
  /// </summary>
  public static bool DispatchArmy(ENUM_CombatSysType combatSysType, int[] citizenGUIDs)
  {
    if (!Project2App.instance.roleSystem.GetRoleData().IsAttackState())
    {
      GUIMessageBox.instance.DebugShow("狀態不正確", "JSONPG_CtoS_DispatchArmy Failed!");
      return false;
    }

    SwdServerService.send(new JSONPG_CtoS_DispatchArmy
                         {
                           emCombatSysType = combatSysType,
                           CitizenGUIDs = citizenGUIDs
                         });
    return true;
  }

  public static bool CastSkill(ENUM_CombatSysType combatSysType, int skillTmpID, int casterGUID, int[] targetGUIDs)
  {
    if (!Project2App.instance.roleSystem.GetRoleData().IsAttackState())
    {
      GUIMessageBox.instance.DebugShow("狀態不正確", "JSONPG_CtoS_CastSkill Failed!");
      return false;
    }

    SwdServerService.send(new JSONPG_CtoS_CastSkill
                         {
                           emCombatSysType = combatSysType,
                           iSkillTmpID = skillTmpID,
                           iCasterGUID = casterGUID,
                           TargetGUIDs = targetGUIDs
                         });
    return true;
  }

  /// <summary>
  /// Checks, in order, that a temple building exists, that a god power exists at pos and that its
  /// count is above 0. Unlike the other helpers it does not check attack state.
  /// </summary>
  public static bool UseGodPower(ENUM_CombatSysType combatSysType, int pos)
  {
    S_BuildingData templeBuildingData = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Temple);
    if (templeBuildingData == null)
    {
      GUIMessageBox.instance.DebugShow("無法取得神殿建築物資料", "JSONPG_CtoS_UseGodPower Failed!");
      return false;
    }
    
    S_GodPower godPower = Project2App.instance.roleSystem.GetRoleData().GetGodPower_ByPos(pos);
    if (godPower == null)
    {
      GUIMessageBox.instance.DebugShow("無法取得神力資料", "JSONPG_CtoS_UseGodPower Failed!");
      return false;
    }

    if (godPower.nowCount <= 0)
    {
      GUIMessageBox.instance.DebugShow("數量不足", "JSONPG_CtoS_UseGodPower Failed!");
      return false;
    }
    
    // The count is lowered locally before the packet is sent, so the temple UI refreshed next
    // already shows the reduced count.
    godPower.nowCount--;
    if (GUITemple.m_IsAwake && GUITemple.instance.gameObject.activeInHierarchy)
    {
      GUITemple.instance.RefreshDataAll();
    }
    
    SwdServerService.send(new JSONPG_CtoS_UseGodPower
                         {
                           emCombatSysType = combatSysType,
                           iPos = pos
                         });
    return true;
  }
  
  /// <summary>
  /// Sends without any local check and always returns true.
  /// </summary>
  public static bool UseGuildMercenary(ENUM_CombatSysType combatSysType, int pos)
  {
    SwdServerService.send(new JSONPG_CtoS_UseGuildMercenary
                         {
                           emCombatSysType = combatSysType,
                           iPos = pos
                         });
    return true;
  }

  /// <summary>
  /// The type, the unit GUID and the three arrays of attacker types, GUIDs and total damage are put
  /// into the packet exactly as passed.
  /// </summary>
  public static bool DestroyUnit(ENUM_CombatSysType combatSysType, ENUM_CombatDestroyUnitType type, int guid,
                                 ENUM_AttackerType[] attackTypes, int[] guids, int[] totalDmgs)
  {
    if (!Project2App.instance.roleSystem.GetRoleData().IsAttackState())
    {
      GUIMessageBox.instance.DebugShow("狀態不正確", "JSONPG_CtoS_DestroyUnit Failed!");
      return false;
    }

    SwdServerService.send(new JSONPG_CtoS_DestroyUnit
                         {
                           emCombatSysType = combatSysType,
                           emType = type,
                           iGUID = guid,
                           AttackTypes = attackTypes,
                           GUIDs = guids,
                           TotalDmgs = totalDmgs
                         });
    
    return true;
  }

  /// <summary>
  /// Needs both attack state and existing combat data, although the packet carries only the combat
  /// type.
  /// </summary>
  public static bool QuitCombat(ENUM_CombatSysType combatSysType)
  {
    if (!Project2App.instance.roleSystem.GetRoleData().IsAttackState())
    {
      GUIMessageBox.instance.DebugShow("非戰鬥狀態", "JSONPG_CtoS_QuitCombat Failed!");
      return false;
    }
    
    S_CombatData combatData = Project2App.instance.combatManager.GetCombatData();
    if (combatData == null)
    {
      GUIMessageBox.instance.DebugShow("無法取得戰鬥資料", "JSONPG_CtoS_QuitCombat Failed!");
      return false;
    }
    
    SwdServerService.send(new JSONPG_CtoS_QuitCombat
                         {
                           emCombatSysType = combatSysType
                         });

    return true;
  }

  /// <summary>
  /// Answers a server verification request with every attribute of a citizen's table. type 0 marks
  /// the attacker side and 1 the defender side, as set by _JSONPG_StoC_RequestVerifyCombatData.
  /// </summary>
  public static bool SendVerify_Citizen(ENUM_CombatSysType combatSysType, int type, int guid, int rndCheckID, S_CharAttr_Table attr)
  {
    if (!Project2App.instance.roleSystem.GetRoleData().IsAttackState())
    {
      GUIMessageBox.instance.DebugShow("非戰鬥狀態", "JSONPG_CtoS_VerifyData_DefTroop Failed!");
      return false;
    }

    SwdServerService.send(new JSONPG_CtoS_VerifyData_Citizen
                         {
                           emCombatSysType = combatSysType,
                           iType = type,
                           iGUID = guid,
                           iRndCheckID = rndCheckID,

                           MaxHP = attr.MaxHP,
                           Attack = attr.Attack,
                           Defense = attr.Defense,
                           PhysicalAtk_Per = attr.PhysicalAtk_Per,
                           MagicAtk_Per = attr.MagicAtk_Per,
                           GroundAtk_Per = attr.GroundAtk_Per,
                           AirAtk_Per = attr.AirAtk_Per,
                           PhysicalDef_Per = attr.PhysicalDef_Per,
                           MagicDef_Per = attr.MagicDef_Per,
                           GroundDef_Per = attr.GroundDef_Per,
                           AirDef_Per = attr.AirDef_Per,
                           AttackSpeed = attr.AttackSpeed,
                           MoveSpeed = attr.MoveSpeed,
                           SightRange = attr.SightRange,
                           AttackRange = attr.AttackRange,
                           Gold = attr.Gold,
                           SP = attr.SP,
                         });
    
    return true;
  }

  /// <summary>
  /// The building version of the answer. It has no side flag, since only defending buildings are
  /// verified, and sends both attack range bounds.
  /// </summary>
  public static bool SendVerify_Building(ENUM_CombatSysType combatSysType, int guid, int rndCheckID, S_BuildAttr_Table attr)
  {
    if (!Project2App.instance.roleSystem.GetRoleData().IsAttackState())
    {
      GUIMessageBox.instance.DebugShow("非戰鬥狀態", "JSONPG_CtoS_VerifyData_Building Failed!");
      return false;
    }

    SwdServerService.send(new JSONPG_CtoS_VerifyData_Building
                         {
                           emCombatSysType = combatSysType,
                           iGUID = guid,
                           iRndCheckID = rndCheckID,

                           MaxHP = attr.MaxHP,
                           Attack = attr.Attack,
                           Defense = attr.Defense,
                           PhysicalAtk_Per = attr.PhysicalAtk_Per,
                           MagicAtk_Per = attr.MagicAtk_Per,
                           GroundAtk_Per = attr.GroundAtk_Per,
                           AirAtk_Per = attr.AirAtk_Per,
                           PhysicalDef_Per = attr.PhysicalDef_Per,
                           MagicDef_Per = attr.MagicDef_Per,
                           GroundDef_Per = attr.GroundDef_Per,
                           AirDef_Per = attr.AirDef_Per,
                           AttackSpeed = attr.AttackSpeed,
                           MoveSpeed = attr.MoveSpeed,
                           SightRange = attr.SightRange,
                           AttackRangeMax = attr.AttackRangeMax,
                           AttackRangeMin = attr.AttackRangeMin,
                         });
    
    return true;
  }

  /// <summary>
  /// Serialises one key frame for upload. Targets are joined with commas and no trailing comma, so
  /// [4,7,9] becomes "4,7,9", and null or empty targets become an empty string; the receive handler
  /// parses this same format.
  /// </summary>
  public static void ReplayKeyData(string combatDBID, ReplayKeyData keyData)
  {
    JSONPG_CtoS_ReplayKeyData packet = new JSONPG_CtoS_ReplayKeyData();
    packet.uiCombatDBID = combatDBID;
    packet.fTime = keyData.time;
    packet.iType = (int)keyData.type;
    packet.iSourceID = keyData.guid;
    packet.fSpot_X = keyData.spot.x;
    packet.fSpot_Y = keyData.spot.y;
    packet.fDir_X = keyData.direction.x;
    packet.fDir_Y = keyData.direction.y;
    string targetIdStr = string.Empty;
    if (keyData.targets != null)
    {
      for (int i = 0; i < keyData.targets.Count; ++i)
      {
        targetIdStr += keyData.targets[i].ToString();
        if (i < keyData.targets.Count - 1)
        {
          targetIdStr += ",";
        }
      }
    }
    packet.strTargetID = targetIdStr;
    
    SwdServerService.send(packet);
  }
  
  /// <summary>
  /// Blocked for 10 seconds after a successful replay reply; see SetReplayCDTime. The DBID is sent
  /// as a decimal string, as all combat IDs in these packets are.
  /// </summary>
  public static bool GetReplay(UInt64 combatDBID)
  {
    if (m_ReplayCDTime > DateTime.UtcNow)
    {
      GUIMessageBox.instance.DebugShow(GameDataDB.StrID(3565), GameDataDB.StrID(3564));
      return false;
    }
    
    SwdServerService.send(new JSONPG_CtoS_GetReplay
                         {
                           uiCombatDBID = combatDBID.ToString()
                         });
    
    return true;
  }

  /// <summary>
  /// A zero or negative refresh count is rejected locally. The wait dialog opens after sending and
  /// is closed by the refresh result handler.
  /// </summary>
  public static bool RefreshPvpRivalList()
  {
    if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.refreshRivalListCount <= 0)
    {
      GUIMessageBox.instance.DebugShow("刷新次數不足", "JSONPG_CtoS_RefreshPvpRivalList Failed!");
      return false;
    }

    JSONPG_CtoS_RefreshPvpRivalList packet = new JSONPG_CtoS_RefreshPvpRivalList();
    
    SwdServerService.send(packet);
    GUIWaitServerResponse.instance.Show();

    return true;
  }

  /// <summary>
  /// Requires a defense history entry for the ID with bonusTmpID of 0 or more; the success handler
  /// sets it to -1, so each bonus can be claimed once.
  /// </summary>
  public static bool GetCombatDefBonus(UInt64 combatDBID)
  {
    S_CombatHistory combatHistory = Project2App.instance.roleSystem.GetRoleData().GetCombatHistoryDef_ByCombatDBID(combatDBID);
    if (combatHistory == null)
    {
      GUIMessageBox.instance.DebugShow("不正確的防守歷程編號", "JSONPG_CtoS_GetCombatDefBonus Failed!");
      return false;
    }

    if (combatHistory.bonusTmpID < 0)
    {
      GUIMessageBox.instance.DebugShow("無可領取的獎勵(或已領取)", "JSONPG_CtoS_GetCombatDefBonus Failed!");
      return false;
    }
    
    SwdServerService.send(new JSONPG_CtoS_GetCombatDefBonus
                         {
                           uiCombatDBID = combatDBID.ToString()
                         });

    return true;
  }

  /// <summary>
  /// Validates the request for each mode before sending. Normal needs a rival at pos whose
  /// attackTimes is not -1, Practice needs one of item 13001, and Revenge needs a history entry for
  /// the same rival that is not yet revenged; any other mode is rejected.
  /// </summary>
  public static bool PrepareCombat(int type, ENUM_PrepareCombatMode mode, int pos, int rivalRoleDBID, UInt64 combatDBID = 0, uint lastLogoutTime = 0)
  {
    switch (mode)
    {
    case ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Normal:
      S_PvpRivalData pvpRivalData = Project2App.instance.roleSystem.GetRoleData().GetPvpRivalData_ByPos(pos);
      if (pvpRivalData == null)
      {
        GUIMessageBox.instance.DebugShow("無法取得PVP對手資料", "JSONPG_CtoS_PrepareCombat Failed!");
        return false;
      }
      else if (pvpRivalData.attackTimes == -1)
      {
        GUIMessageBox.instance.DebugShow("無法與此對手再戰", "JSONPG_CtoS_PrepareCombat Failed!");
        return false;
      }
      break;

    case ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice:
      if (!Project2App.instance.roleSystem.GetRoleData().CheckItemEnough(13001, 1))
      {
        GUIMessageBox.instance.DebugShow("道具不足", "JSONPG_CtoS_PrepareCombat Failed!");
        return false;
      }
      break;

    case ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Revenge:
      S_CombatHistory combatHistory = Project2App.instance.roleSystem.GetRoleData().GetCombatHistoryDef_ByCombatDBID(combatDBID);
      if (combatHistory == null)
      {
        // Revenge failures use Show rather than DebugShow, with English text that includes the
        // offending ID.
        GUIMessageBox.instance.Show("Incorrect combat history ID:" + combatDBID.ToString(), "JSONPG_CtoS_PrepareCombat Failed!");
        return false;
      }

      if (combatHistory.rivalRoleDBID != rivalRoleDBID)
      {
        GUIMessageBox.instance.Show("Incorrect rival ID:" + rivalRoleDBID.ToString(), "JSONPG_CtoS_PrepareCombat Failed!");
        return false;
      }
      
      if (combatHistory.flag.Revenge)
      {
        GUIMessageBox.instance.Show("Can't attack this rival", "JSONPG_CtoS_PrepareCombat Failed!");
        return false;
      }
      break;

    default:
      GUIMessageBox.instance.DebugShow("不正確的模式", "JSONPG_CtoS_PrepareCombat Failed!");
      return false;
    }

    // type is echoed back as iType in the reply, where 0 means preview and 1 means the real
    // attack. lastLogoutTime goes out as given and defaults to 0.
    SwdServerService.send(new JSONPG_CtoS_PrepareCombat
                         {
                           iType = type,
                           emMode = mode,
                           iPos = pos,
                           iRivalRoleDBID = rivalRoleDBID,
                           uiCombatDBID = combatDBID.ToString(),
                           uiLastLogoutTime = lastLogoutTime
                         });
    GUIWaitServerResponse.instance.Show();

    // Arms a marker on the wait dialog that the PrepareCombat result handler logs for iType 1
    // replies.
    GUIWaitServerResponse.instance.SetItemMallPointTransfer();

    return true;
  }

  /// <summary>
  /// Sends the end-of-fight figures as given and opens the wait dialog, which
  /// _JSONPG_StoC_FinishCombatResult closes.
  /// </summary>
  public static bool FinishCombat(S_FinishCombatData finishCombatData)
  {
    SwdServerService.send(new JSONPG_CtoS_FinishCombat
                         {
                           iGotGold = finishCombatData.gotGold,
                           iGotSP = finishCombatData.gotSP,
                           iScore = finishCombatData.score,
                           iDamagePercent = finishCombatData.damagePercent,
                           iBCountCan_All = finishCombatData.bCountCan_All,
                           iBCountCan_Biz = finishCombatData.bCountCan_Biz,
                           iBCountCan_Def = finishCombatData.bCountCan_Def,
                           iBCountGot_All = finishCombatData.bCountGot_All,
                           iBCountGot_Biz = finishCombatData.bCountGot_Biz,
                           iBCountGot_Def = finishCombatData.bCountGot_Def,
                           iTroopCost = finishCombatData.troopCost,
                           iGMCost = finishCombatData.gmCost,
                           iGPCost = finishCombatData.gpCost,
                           iIMCost = finishCombatData.imCost,
                           iTacticalCostA = finishCombatData.tacticalCostA,
                           iTacticalCostB = finishCombatData.tacticalCostB
                         });
    GUIWaitServerResponse.instance.Show();
    
    return true;
  }
}
