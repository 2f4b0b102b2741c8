/*
 * Keeps a name-to-type registry of GUI classes that derive from cSingleton, and reaches their
 * instances through reflection on the static instance property, so no instance is stored here.
 * AddGUI must run before GetGUI, ShowGUI or HideGUI can find a name. Release destroys the GUIs
 * that were created and empties the registry.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace GameFramework
{
	/// <summary>
	/// 介面管理：以類別名稱登記介面(Singleton&lt;T&gt; 的子類別)，之後可用名稱取得、開啟、關閉
	/// </summary>
	public class MitGUIManager
	{
		// key:介面類別名稱
		private Dictionary<string, Type> m_GUITypes = new Dictionary<string, Type>();

		public void AddGUI(string guiName)
		{
			if (m_GUITypes.ContainsKey(guiName))
				return;

			// Looks only in the assembly that declares cSingleton, and the name must be the type's
			// full name, including any namespace.
			Type guiType = typeof(cSingleton).Assembly.GetType(guiName);
			if (guiType == null || !typeof(cSingleton).IsAssignableFrom(guiType))
			{
				Debug.LogWarning("MitGUIManager.AddGUI:找不到介面類別[" + guiName + "]");
				return;
			}
			m_GUITypes.Add(guiName, guiType);
		}

		/// <summary>
		/// 取得登記過的介面，還沒產生時會產生它；沒登記過的傳回 null
		/// </summary>
		public cSingleton GetGUI(string guiName)
		{
			Type guiType;
			if (guiName == null || !m_GUITypes.TryGetValue(guiName, out guiType))
				return null;

			return GetStatic(guiType, "instance") as cSingleton;
		}

		public bool ShowGUI(string guiName)
		{
			cSingleton gui = GetGUI(guiName);
			if (gui == null)
				return false;

			gui.Open();
			return true;
		}

		public bool HideGUI(string guiName)
		{
			cSingleton gui = GetGUI(guiName);
			if (gui == null)
				return false;

			gui.Close();
			return true;
		}

		/// <summary>
		/// 刪除已經產生的介面，並清除登記
		/// </summary>
		public void Release()
		{
			foreach (Type guiType in m_GUITypes.Values)
			{
				// Checking m_IsAwake first keeps instance from being read for GUIs that were never
				// created.
				object isAwake = GetStatic(guiType, "m_IsAwake");
				if (isAwake is bool && (bool)isAwake)
				{
					cSingleton gui = GetStatic(guiType, "instance") as cSingleton;
					if (gui != null)
					{
						UnityEngine.Object.Destroy(gui.gameObject);
					}
				}
			}
			m_GUITypes.Clear();
		}

		// 讀取 Singleton<T> 的靜態成員
		private static object GetStatic(Type guiType, string memberName)
		{
			// FlattenHierarchy lets a public static property declared on a generic base class be
			// found from the derived GUI type; a missing property gives null.
			PropertyInfo property = guiType.GetProperty(memberName, BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
			if (property == null)
				return null;
			return property.GetValue(null, null);
		}
	}
}
