/*
 * Adapts LitJson's JsonMapper to IConverter. The static constructor registers the numeric
 * importers before the class is first used, so uint, ulong and float fields can be read.
 */
using System;
using LitJson;
using UnityEngine;

/// <summary>
/// Json 版的封包轉換(LitJson)：封包類別的公開欄位寫成一個平面 Json 物件，列舉寫成整數
/// </summary>
public class SwdJsonCovertor : IConverter
{
	static SwdJsonCovertor()
	{
		RegisterNumberImporters();
	}

	/// <summary>
	/// Json 的數字讀進來只有 int/long/double，uint、ulong、float 欄位需要轉換(本機存檔也用)
	/// </summary>
	public static void RegisterNumberImporters()
	{
		// These casts are unchecked by default, so a negative number wraps; for example, -1
		// becomes 4294967295 as a uint.
		JsonMapper.RegisterImporter<int, uint>(delegate(int input) { return (uint)input; });
		JsonMapper.RegisterImporter<long, uint>(delegate(long input) { return (uint)input; });
		JsonMapper.RegisterImporter<int, ulong>(delegate(int input) { return (ulong)input; });
		JsonMapper.RegisterImporter<long, ulong>(delegate(long input) { return (ulong)input; });
		JsonMapper.RegisterImporter<int, float>(delegate(int input) { return (float)input; });
		// Converting double to float keeps only about seven significant digits.
		JsonMapper.RegisterImporter<double, float>(delegate(double input) { return (float)input; });
	}

	public string serializeObject(object pObject)
	{
		return JsonMapper.ToJson(pObject);
	}

	/// <summary>
	/// 轉換失敗時記錄錯誤並傳回 null
	/// </summary>
	public object deserializeObject(string str, Type type)
	{
		try
		{
			// Every exception from parsing or mapping is caught here, so callers see only a null
			// result and must check for it.
			return JsonMapper.ToObject(str, type);
		}
		catch (Exception e)
		{
			Debug.LogError("SwdJsonCovertor:無法轉換成[" + type.Name + "] " + e.Message);
			return null;
		}
	}
}
