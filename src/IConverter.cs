/*
 * Converts packet objects to strings, and strings back to a given type.
 */
using System;

/// <summary>
/// 封包物件與字串之間的轉換
/// </summary>
public interface IConverter
{
	string serializeObject(object pObject);
	object deserializeObject(string str, Type type);
}
