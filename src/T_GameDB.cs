using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 一個遊戲資料表(DBF)：每一行一個平面 Json 物件，轉成 T (實作 I_BaseDBF) 後以 GUID 為索引保存。
/// 產生時就把自己登記到 GameDataDB.DBInfos
/// </summary>
public class T_GameDB<T> : I_GameDB
{
	// key:GUID
	private Dictionary<int, T> m_Data = new Dictionary<int, T>();
	// 依讀入的順序
	private List<T> m_Order = new List<T>();
	// GetDataByOrder 的位置
	private int m_OrderIndex = 0;

	public T_GameDB(string FileName)
	{
		GameDataDB.AddGameDB(this, FileName);
	}

	public void Clear()
	{
		m_Data.Clear();
		m_Order.Clear();
		m_OrderIndex = 0;
	}

	public int GetDataSize()
	{
		return m_Order.Count;
	}

	/// <summary>
	/// 每一行轉成一筆資料，轉不出來的行略過
	/// </summary>
	public void AddDataFromString(List<string> DataList)
	{
		foreach (string line in DataList)
		{
			object item = GameDataDB.CovertDataToObject<T>(typeof(T).Name, line);
			if (item == null)
				continue;

			AddData((T)item);
		}
	}

	/// <summary>
	/// 加入一筆資料；GUID 已存在時取代原本那筆
	/// </summary>
	public void AddData(T Data)
	{
		I_BaseDBF row = Data as I_BaseDBF;
		if (row == null)
		{
			Debug.LogWarning("T_GameDB<" + typeof(T).Name + ">:資料沒有實作I_BaseDBF");
			return;
		}

		int guid = row.GetGUID();
		T old;
		if (m_Data.TryGetValue(guid, out old))
		{
			m_Order[m_Order.IndexOf(old)] = Data;
			m_Data[guid] = Data;
			return;
		}

		m_Data.Add(guid, Data);
		m_Order.Add(Data);
	}

	/// <summary>
	/// 找不到傳回 null
	/// </summary>
	public T GetData(int GUID)
	{
		T data;
		if (m_Data.TryGetValue(GUID, out data))
			return data;
		return default(T);
	}

	// 從第一筆開始依序讀取
	public void ResetByOrder()
	{
		m_OrderIndex = 0;
	}

	/// <summary>
	/// 傳回下一筆資料，讀完後傳回 null
	/// </summary>
	public T GetDataByOrder()
	{
		if (m_OrderIndex >= m_Order.Count)
			return default(T);

		return m_Order[m_OrderIndex++];
	}
}
