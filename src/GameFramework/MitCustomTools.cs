/*
 * Finds a named descendant of a GUI object. It returns the base object itself if its name matches,
 * otherwise the first match of a depth-first search, and only then tries a Transform.Find path
 * lookup.
 */
using UnityEngine;

namespace GameFramework
{
	/// <summary>
	/// 介面工具: 依名稱在 GUI 物件底下找子物件 (名稱或路徑，深層搜尋)。
	/// </summary>
	public static class MitCustomTools
	{
		/// <summary>
		/// 找 baseObject 底下名為 elementName 的物件 (先深層搜尋，再用 "a/b" 路徑)；找不到回傳 null，showError 時記錄錯誤。
		/// </summary>
		public static GameObject GetGameObject(GameObject baseObject, string elementName, bool showError = true)
		{
			if (baseObject == null || string.IsNullOrEmpty(elementName))
			{
				if (showError)
					Debug.LogError("MitCustomTools.GetGameObject: 沒有指定物件或名稱 [" + elementName + "]");
				return null;
			}

			if (baseObject.name == elementName)
				return baseObject;

			Transform found = FindDeep(baseObject.transform, elementName);
			if (found == null)
				found = baseObject.transform.Find(elementName);

			if (found == null)
			{
				if (showError)
					Debug.LogError("MitCustomTools.GetGameObject: [" + baseObject.name + "] 底下找不到 [" + elementName + "]");
				return null;
			}

			return found.gameObject;
		}

		private static Transform FindDeep(Transform parent, string name)
		{
			// Each child is checked and then fully searched before its next sibling. So if Root
			// holds A (which has child X) and then X, the X under A is returned.
			for (int i = 0; i < parent.childCount; i++)
			{
				Transform child = parent.GetChild(i);
				if (child.name == name)
					return child;

				Transform found = FindDeep(child, name);
				if (found != null)
					return found;
			}
			return null;
		}
	}
}
