// Stand-in for the Unity engine (UnityEngine.dll): placeholder objects standing for missing prefabs and scene content (see README.md).
using System;
using System.Reflection;

namespace UnityEngine.StandIn
{
	internal static class Placeholder
	{
		// Deep enough for a menu's panel, its list controller, the list's scroll area and slots, and a slot's parts
		// (the message menu's battle slot has its trophy icon ten levels below the menu).
		const int MaxDepth = 12;

		// GetComponent on a placeholder adds a component it lacks, when that type can be added.
		internal static bool CanAdd(Type type)
		{
			return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface
				&& type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour) && type != typeof(Transform);
		}

		// A component class of the game's that it adds to objects itself by name (go.AddComponent("AIOffenseTroops")) is attached
		// at run time and is never a prefab's part: GetComponent on a placeholder does not make one up (the code asks
		// for it to learn whether it has been added yet). The names are read once from the game's code.
		static System.Collections.Generic.HashSet<string> s_AddedByName;

		internal static bool AddedByName(Type type)
		{
			if (!GameBehaviour(type)) return false;
			if (s_AddedByName == null)
			{
				var names = new System.Collections.Generic.HashSet<string>();
				foreach (Type t in type.Assembly.GetTypes())
					foreach (MethodBase m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						ReadAddedNames(m, names);
				s_AddedByName = names;
			}
			return s_AddedByName.Contains(type.Name);
		}

		// The string constants loaded right before a call to GameObject.AddComponent(string): ldstr <token>, call or
		// callvirt <token>.
		static void ReadAddedNames(MethodBase m, System.Collections.Generic.HashSet<string> names)
		{
			byte[] il;
			try { il = m.GetMethodBody()?.GetILAsByteArray(); }
			catch (Exception) { return; }
			if (il == null) return;
			for (int i = 0; i + 10 <= il.Length; i++)
			{
				if (il[i] != 0x72 || il[i + 4] != 0x70 || (il[i + 5] != 0x28 && il[i + 5] != 0x6F)) continue;
				try
				{
					MethodBase called = m.Module.ResolveMethod(BitConverter.ToInt32(il, i + 6));
					if (called.Name == "AddComponent" && called.DeclaringType == typeof(GameObject) && called.GetParameters().Length == 1
						&& called.GetParameters()[0].ParameterType == typeof(string))
						names.Add(m.Module.ResolveString(BitConverter.ToInt32(il, i + 1)));
				}
				catch (Exception) { }
			}
		}

		// Fills each unset serialized field of a Component or GameObject type, as a scene's reference would be:
		// with a manager of that MonoBehaviour type that the scene holds as its own object (one the host or the code made,
		// not another component's part) if there is one, else with a blank child named after the field: a UI part is
		// its own child, and two fields of one component never share one.
		internal static void Fill(Component c)
		{
			for (Type type = c.GetType(); type != null && !Player.IsCoreType(type); type = type.BaseType)
				FillFields(c, type, c.gameObject, c);
		}

		// The fields that type declares on target (the component, or a serializable object it holds).
		static void FillFields(object target, Type type, GameObject go, Component owner)
		{
			bool deep = go.m_PlaceholderDepth >= MaxDepth;
			foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!Serialized(f)) continue;
				Type ft = f.FieldType;
				// Serialized arrays and lists are empty, not null.
				if (f.GetValue(target) == null && (ft.IsArray || (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))))
				{
					f.SetValue(target, ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : Activator.CreateInstance(ft));
					continue;
				}
				// An array the code sizes itself (new T[3]) holds, in a prefab, an object in each slot: each
				// empty slot of a Component or GameObject type gets a blank child named after the field and index;
				// each empty slot of a [Serializable] class one of its own, filled under such a child.
				if (ft.IsArray && !deep)
				{
					Type et = ft.GetElementType();
					Array items = (Array)f.GetValue(target);
					if (et == typeof(GameObject) || et == typeof(Transform) || CanAdd(et))
						for (int i = 0; i < items.Length; i++)
						{
							if (items.GetValue(i) as Object) continue;
							GameObject item = FieldObject(go, f.Name + i);
							items.SetValue(et == typeof(GameObject) ? item : et == typeof(Transform) ? (object)item.transform : item.GetComponent(et), i);
						}
					else if (SerializableClass(et))
						for (int i = 0; i < items.Length; i++)
						{
							object element = items.GetValue(i);
							if (element == null)
							{
								element = Activator.CreateInstance(et, true);
								items.SetValue(element, i);
							}
							GameObject holder = Child(go, f.Name + i);
							for (Type t = et; t != null && t != typeof(object); t = t.BaseType)
								FillFields(element, t, holder, owner);
						}
					continue;
				}
				// A serializable class of the game's is never null once loaded; its own fields are filled
				// under a child named after the field.
				if (SerializableClass(ft))
				{
					object inner = f.GetValue(target);
					if (inner == null)
					{
						inner = Activator.CreateInstance(ft, true);
						f.SetValue(target, inner);
					}
					if (deep) continue;
					GameObject holder = Child(go, f.Name);
					for (Type t = ft; t != null && t != typeof(object); t = t.BaseType)
						FillFields(inner, t, holder, owner);
					continue;
				}
				if (deep || (f.GetValue(target) as Object)) continue;
				if (ft != typeof(GameObject) && ft != typeof(Transform) && !CanAdd(ft)) continue;
				if (GameBehaviour(ft) && !go.m_IsAsset)
				{
					Object existing = Array.Find(Object.FindObjectsOfType(ft), o => o != owner && ((Component)o).gameObject.m_PlaceholderDepth == 0);
					if (existing) { f.SetValue(target, existing); continue; }
				}
				GameObject child = FieldObject(go, f.Name);
				if (ft == typeof(GameObject)) f.SetValue(target, child);
				else if (ft == typeof(Transform)) f.SetValue(target, child.transform);
				else f.SetValue(target, child.GetComponent(ft));
			}
		}

		// A plain [Serializable] class of the game or a plug-in (not an engine object, delegate or framework type)
		// that can be made without arguments.
		internal static bool SerializableClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
				&& t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
				&& !(t.Namespace ?? "").StartsWith("System") && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
		}

		// One of the game's own MonoBehaviours (not a stand-in's: UnityEngine or the Plugins assembly).
		static bool GameBehaviour(Type t)
		{
			return typeof(MonoBehaviour).IsAssignableFrom(t) && t.Assembly != typeof(Object).Assembly && t.Assembly.GetName().Name != "Plugins";
		}

		internal static bool Serialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsDefined(typeof(HideInInspector), true)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		// The blank object of a field, in a blank holder of its own as a prefab's part sits in a panel: code that
		// switches a field's parent (m_Text.transform.parent.gameObject.SetActive) reaches the holder, not the
		// component's object. Both count as one level deeper than go.
		static GameObject FieldObject(GameObject go, string name)
		{
			GameObject holder = Child(go, name + " (parent)");
			GameObject child = Child(holder, name);
			child.m_PlaceholderDepth = holder.m_PlaceholderDepth;
			return child;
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
