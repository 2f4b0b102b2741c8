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
	}

	/// <summary>
	/// 執行本地指令 ("/指令 參數...")；有本地指令處理回傳 true。
	/// </summary>
	public static bool RunCommand(string command)
	{
		if (string.IsNullOrEmpty(command))
			return false;

		return ConsoleCommand.CmdProc(command);
	}

	/// <summary>
	/// 檢查玩家角色的建築、佈置物、陷阱、市民樣板是否都能在 DBF 找到；缺少的記錄錯誤。
	/// 全部找到回傳 true。args 不使用 (可為 null)。
	/// </summary>
	public static bool DBFCheck(string[] args)
	{
		if (Project2App.instance == null || Project2App.instance.roleSystem == null)
			return false;

		C_RoleDataEx roleData = Project2App.instance.roleSystem.GetRoleData();
		if (roleData == null)
			return false;

		List<string> missing = new List<string>();

		foreach (KeyValuePair<int, S_BuildingData> pair in roleData.buildingData)
		{
			if (GameDataDB.UnitDB.GetData(pair.Value.tmpID) == null)
				missing.Add("Unit(building " + pair.Key + "): " + pair.Value.tmpID);
		}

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

		return missing.Count == 0;
	}
}
