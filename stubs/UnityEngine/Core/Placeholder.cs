// Stand-in for the Unity engine (UnityEngine.dll): placeholder objects standing for missing prefabs and scene content (see DESIGN.md).
using System;
using System.Reflection;

namespace UnityEngine.StandIn
{
	internal static class Placeholder
	{
		const int MaxDepth = 3;

		// GetComponent on a placeholder adds a component it lacks, when that type can be added.
		internal static bool CanAdd(Type type)
		{
			return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface
				&& type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour) && type != typeof(Transform);
		}

		// Fills each unset serialized field of a Component or GameObject type, as a scene's reference would be:
		// with an active scene instance of that MonoBehaviour type if there is one, else with a blank child named after the field.
		internal static void Fill(Component c)
		{
			GameObject go = c.gameObject;
			bool deep = go.m_PlaceholderDepth >= MaxDepth;
			for (Type type = c.GetType(); type != null && !Player.IsCoreType(type); type = type.BaseType)
			{
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Serialized(f)) continue;
					Type ft = f.FieldType;
					// Serialized arrays and lists are empty, not null.
					if (f.GetValue(c) == null && (ft.IsArray || (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))))
					{
						f.SetValue(c, ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : Activator.CreateInstance(ft));
						continue;
					}
					if (deep || (f.GetValue(c) as Object)) continue;
					if (ft != typeof(GameObject) && ft != typeof(Transform) && !CanAdd(ft)) continue;
					if (GameBehaviour(ft) && !go.m_IsAsset)
					{
						Object existing = Object.FindObjectOfType(ft);
						if (existing && existing != c) { f.SetValue(c, existing); continue; }
					}
					GameObject child = Child(go, f.Name);
					if (ft == typeof(GameObject)) f.SetValue(c, child);
					else if (ft == typeof(Transform)) f.SetValue(c, child.transform);
					else f.SetValue(c, child.GetComponent(ft));
				}
			}
		}

		// One of the game's own MonoBehaviours (not a stand-in's: UnityEngine or the Plugins assembly).
		static bool GameBehaviour(Type t)
		{
			return typeof(MonoBehaviour).IsAssignableFrom(t) && t.Assembly != typeof(Object).Assembly && t.Assembly.GetName().Name != "Plugins";
		}

		static bool Serialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsDefined(typeof(HideInInspector), true)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		// The child of that name, or a new blank one (a prefab's children are assets too).
		internal static GameObject Child(GameObject parent, string name)
		{
			foreach (Transform found in parent.transform.m_Children)
				if (found.name == name && !found.m_Destroyed && found.gameObject.m_Placeholder) return found.gameObject;
			var child = new GameObject(name, !parent.m_IsAsset)
			{
				m_IsAsset = parent.m_IsAsset,
				m_Placeholder = true,
				m_PlaceholderDepth = parent.m_PlaceholderDepth + 1,
			};
			child.transform.SetParentRaw(parent.transform);
			return child;
		}
	}
}
