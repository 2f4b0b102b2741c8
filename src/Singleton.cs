/*
 * Lazily resolves one component of T. The instance getter first searches loaded objects, then
 * creates one from the PrefabAttribute resource or on a bare GameObject. m_IsAwake only searches
 * and never creates. Create keeps the loaded prefab in m_Prefab, which is static per T, and
 * InitPos later uses it to restore the prefab's local position.
 */
using System;
using UnityEngine;

/// <summary>
/// 介面的單一實體。第一次取用 instance 時先在場景中找，找不到就用類別上
/// [PrefabAttribute] 指定的 prefab (Resources.Load) 產生一個；沒有指定 prefab 時產生一個空物件掛上 T。
/// 存成隱藏的 prefab 產生後已經喚醒(Awake)，但保持隱藏，等開啟時才顯示
/// </summary>
public class Singleton<T> : cSingleton where T : cSingleton
{
	private static T s_Instance;

	// 產生介面所用的 prefab，沒有就是 null
	public static GameObject m_Prefab { get; private set; }

	public static T instance
	{
		get
		{
			// Unity's overloaded == makes a destroyed object equal null, so a destroyed instance
			// is searched for again or recreated.
			if (s_Instance == null)
			{
				s_Instance = FindInScene();
			}
			if (s_Instance == null)
			{
				s_Instance = Create();
			}
			return s_Instance;
		}
	}

	/// <summary>
	/// 介面是否已經存在(不會因為查詢而產生介面)
	/// </summary>
	public static bool m_IsAwake
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = FindInScene();
			}
			return s_Instance != null;
		}
	}

	private static T FindInScene()
	{
		return UnityEngine.Object.FindObjectOfType(typeof(T)) as T;
	}

	private static T Create()
	{
		PrefabAttribute attr = Attribute.GetCustomAttribute(typeof(T), typeof(PrefabAttribute), true) as PrefabAttribute;
		// With no attribute or an empty name, a bare GameObject named after T receives the
		// component.
		if (attr == null || attr.Name.Length == 0)
		{
			GameObject go = new GameObject(typeof(T).Name);
			return go.AddComponent<T>();
		}

		m_Prefab = Resources.Load(attr.Name, typeof(GameObject)) as GameObject;
		if (m_Prefab == null)
		{
			// A failed load falls back to the same bare object after logging. m_Prefab then stays
			// null, so InitPos does nothing.
			Debug.LogError("Singleton:無法載入[" + typeof(T).Name + "]的Prefab[" + attr.Name + "]");
			GameObject go = new GameObject(typeof(T).Name);
			return go.AddComponent<T>();
		}

		GameObject instObj = UnityEngine.Object.Instantiate(m_Prefab) as GameObject;
		instObj.name = m_Prefab.name;

		T component = instObj.GetComponent<T>();
		// Adding the component here means the prefab need not carry T itself.
		if (component == null)
		{
			component = instObj.AddComponent<T>();
		}
		// 存成隱藏的介面：先喚醒(Awake)再隱藏，開啟時才顯示
		if (!m_Prefab.activeSelf)
		{
			// Activating and then deactivating runs Awake once, while the copy stays hidden like
			// the inactive prefab.
			instObj.SetActive(true);
			instObj.SetActive(false);
		}
		return component;
	}

	// 把介面放到指定的物件下
	protected void SetParent(GameObject parent)
	{
		transform.parent = parent.transform;
	}

	// 介面位置回到 prefab 上設定的位置
	protected void InitPos()
	{
		if (m_Prefab != null)
		{
			transform.localPosition = m_Prefab.transform.localPosition;
		}
	}
}
