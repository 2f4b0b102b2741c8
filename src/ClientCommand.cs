/*
 * Registers the client's local console commands with ConsoleCommand and runs typed lines through
 * it. RunCommand reports whether a local handler took the line. DBFCheck walks the role's
 * buildings, decorations, traps and citizens. It logs every template the DBF tables lack.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 用戶端本地指令: 在 ConsoleCommand 註冊遊戲自己的指令，GM 指令視窗先交給 RunCommand 執行，
/// 沒有本地處理才送往伺服器。
/// </summary>
public static class ClientCommand
{
	/// <summary>
	/// 註冊本地指令 (程式啟動時一次)
	/// </summary>
	public static void RegCommand()
	{
		// Handled locally whatever the check finds, so it is never sent to the server.
		ConsoleCommand.RegCommand("dbfcheck", delegate(string[] args) { DBFCheck(args); return true; }, "/dbfcheck : 檢查角色資料用到的樣板是否都在 DBF 中");

		// GM 指令視窗(GUIGMCommand.AddGMCommand)中由用戶端自己處理的指令；args[0] 是指令名稱
		ConsoleCommand.RegCommand("showdialogue", delegate(string[] args) { Singleton<GUIDialogue>.instance.ShowDialogue(int.Parse(args[1])); return true; }, "/showdialogue GUID : 劇情界面");
		// Every handler returns true, so the command counts as handled locally.
		ConsoleCommand.RegCommand("skipuserguide", delegate(string[] args) { Singleton<GUIUserGuide>.instance.SkipUserGuide(); return true; }, "/skipuserguide : 跳過新手導引");
		ConsoleCommand.RegCommand("reloadobjc", delegate(string[] args) { Project2App.instance.ReloadObjc(); return true; }, "/reloadobjc : 重新載入Client端 DBF(含Language檔)");
		ConsoleCommand.RegCommand("logout", delegate(string[] args) { Project2App.instance.GameLogOut(true); return true; }, "/logout : 登出重進帳號登入介面");
		ConsoleCommand.RegCommand("callronin", delegate(string[] args) { Project2App.instance.mapManager.AgentManager.CallRonin(); return true; }, "/callronin : 呼叫浪人");
		// Saves right after the reset so the change is written to the stored game data.
		ConsoleCommand.RegCommand("resetad", delegate(string[] args) { Project2App.GetGameSystemData().ResetAD(); Project2App.instance.m_GameDataManager.SaveData(); return true; }, "/resetad : 重置廣告設定");
		// DateTime.MinValue is earlier than any real time.
		ConsoleCommand.RegCommand("resetadnextshowtime", delegate(string[] args) { Project2App.GetGameSystemData().NextAdShowTime = System.DateTime.MinValue; Project2App.instance.m_GameDataManager.SaveData(); return true; }, "/resetadnextshowtime : 重置廣告下次顯示時間");
		// Only the exact word show turns the graphics on; any other argument, or none, turns them
		// off.
		ConsoleCommand.RegCommand("combatdebuggraph", delegate(string[] args) { Project2App.instance.combatManager.ShowDebugGraphic(args.Length > 1 && args[1] == "show"); return true; }, "/CombatDebugGraph show : 顯示戰鬥除錯圖形");
		// The StrID in args[1] goes through int.Parse. A missing argument throws
		// IndexOutOfRangeException, and a non-numeric one throws FormatException.
		ConsoleCommand.RegCommand("getstr", delegate(string[] args) { Debug.Log(args[1] + ": " + GameDataDB.StrID(int.Parse(args[1]))); return true; }, "/GetStr StrID : 取得Language檔中的字串");
		// The sound name is passed exactly as typed.
		ConsoleCommand.RegCommand("playsoundeffect", delegate(string[] args) { SoundEffect.PlaySoundEffect(args[1]); return true; }, "/PlaySoundEffect SoundName : 播放音效");
		ConsoleCommand.RegCommand("saveopenningbattle", delegate(string[] args) { Project2App.instance.combatManager.SaveReplayToOpenningBattle(); return true; }, "/saveOpenningBattle : 儲存至開場戰鬥");
		// 開場戰鬥不是防守重播：清掉之前重播留下的防守方
		ConsoleCommand.RegCommand("playopenningbattle", delegate(string[] args) { Project2App.instance.combatManager.m_ReplayRoleDBID_Def = -1; Project2App.instance.combatManager.LoadOpenningBattleData(); Project2App.instance.combatManager.Replay(true); return true; }, "/playOpenningBattle : 播放開場戰鬥");
	}

	/// <summary>
	/// 執行本地指令 ("/指令 參數...")；有本地指令處理回傳 true。
	/// </summary>
	public static bool RunCommand(string command)
	{
		// A null or empty line returns false without reaching ConsoleCommand.
		if (string.IsNullOrEmpty(command))
			return false;

		// The result of CmdProc tells the caller whether a local command handled the line.
		return ConsoleCommand.CmdProc(command);
	}

	/// <summary>
	/// 檢查玩家角色的建築、佈置物、陷阱、市民樣板是否都能在 DBF 找到；缺少的記錄錯誤。
	/// 全部找到回傳 true。args 不使用 (可為 null)。
	/// </summary>
	public static bool DBFCheck(string[] args)
	{
		// With no app or role system yet, the method returns false, the same as a failed check.
		if (Project2App.instance == null || Project2App.instance.roleSystem == null)
			return false;

		C_RoleDataEx roleData = Project2App.instance.roleSystem.GetRoleData();
		if (roleData == null)
			return false;

		// Misses are collected first so that one call reports every missing template.
		List<string> missing = new List<string>();

		// Buildings are checked against UnitDB.
		foreach (KeyValuePair<int, S_BuildingData> pair in roleData.buildingData)
		{
			if (GameDataDB.UnitDB.GetData(pair.Value.tmpID) == null)
				missing.Add("Unit(building " + pair.Key + "): " + pair.Value.tmpID);
		}

		// Decorations are checked against UnitDB, the same table as buildings.
		foreach (KeyValuePair<int, S_DecoData> pair in roleData.decoData)
		{
			if (GameDataDB.UnitDB.GetData(pair.Value.tmpID) == null)
				missing.Add("Unit(deco " + pair.Key + "): " + pair.Value.tmpID);
		}

		foreach (KeyValuePair<int, S_TrapData> pair in roleData.trapData)
		{
			// -1 is an empty trap slot.
			if (pair.Value.tmpID != -1 && GameDataDB.TrapDB.GetData(pair.Value.tmpID) == null)
				missing.Add("Trap(" + pair.Key + "): " + pair.Value.tmpID);
		}

		foreach (KeyValuePair<int, S_CitizenData> pair in roleData.citizenData)
		{
			// -1 is an empty citizen.
			if (pair.Value.tmpID != -1 && GameDataDB.CitizenDB.GetData(pair.Value.tmpID) == null)
				missing.Add("Citizen(" + pair.Key + "): " + pair.Value.tmpID);
		}

		for (int i = 0; i < missing.Count; i++)
		{
			Debug.LogError("DBFCheck 找不到樣板 " + missing[i]);
		}

		// True only when nothing is missing; one missing trap, for example, is logged and gives
		// false.
		return missing.Count == 0;
	}
}
