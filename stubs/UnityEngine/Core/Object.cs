// Stand-in for the Unity engine (UnityEngine.dll): the base Object (names, ids, Unity's "destroyed means null", Instantiate, Destroy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId;
		/// <summary>
		/// Ids here count up from one for every object, while Unity gives objects made at run time
		/// negative ones.
		/// </summary>
		int m_InstanceId = Interlocked.Increment(ref s_NextId);
		string m_Name = "";
		internal bool m_Destroyed;

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return m_Name; }
		internal virtual void SetName(string value) { m_Name = value ?? ""; }

		public int GetInstanceID() { return m_InstanceId; }
		public override int GetHashCode() { return m_InstanceId; }
		/// <summary>
		/// Two distinct destroyed objects are unequal here, while Unity's Equals compares as ==
		/// does and finds them equal.
		/// </summary>
		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && m_Destroyed); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool Alive(Object o) { return (object)o != null && !o.m_Destroyed; }
		public static implicit operator bool(Object o) { return Alive(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool la = Alive(a), lb = Alive(b);
			if (!la || !lb) return la == lb;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		// ---- Instantiate ----
		public static Object Instantiate(Object original)
		{
			if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject go) return CloneHierarchy(go, null);
			if (original is Component c) return FindClone(c, CloneHierarchy(c.gameObject, null));
			// Objects that are neither a GameObject nor a Component get a shallow copy that shares
			// every reference field, while Unity copies their serialized data.
			Object copy = (Object)original.MemberwiseClone();
			copy.m_InstanceId = Interlocked.Increment(ref s_NextId);
			copy.name = original.name + "(Clone)";
			return copy;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Action<Transform> place = t => { t.position = position; t.rotation = rotation; };
			if (original is GameObject go) return CloneHierarchy(go, place);
			if (original is Component c) return FindClone(c, CloneHierarchy(c.gameObject, place));
			return Instantiate(original);
		}

		static Component FindClone(Component original, GameObject clone)
		{
			int index = original.gameObject.m_Components.IndexOf(original);
			return clone.m_Components[index];
		}

		// Copies the hierarchy under original (objects, components, field values); references into it are remapped.
		static GameObject CloneHierarchy(GameObject original, Action<Transform> place)
		{
			var map = new Dictionary<Object, Object>();
			GameObject root = CloneObjects(original, null, map);
			root.name = original.name + "(Clone)";
			Transform ot = original.transform;
			if (ot.m_Parent != null)
			{
				root.transform.position = ot.position;
				root.transform.rotation = ot.rotation;
				root.transform.localScale = ot.lossyScale;
			}
			foreach (var pair in map)
				if (pair.Key is Component src && !(src is Transform))
					CopyFields(src, (Component)pair.Value, map);
			place?.Invoke(root.transform);
			Player.Activate(root);
			return root;
		}

		static GameObject CloneObjects(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, true);
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.tag = src.tag;
			go.layer = src.layer;
			go.m_Placeholder = src.m_Placeholder;
			go.m_PlaceholderDepth = src.m_PlaceholderDepth;
			map[src] = go;
			Transform st = src.transform, t = go.transform;
			map[st] = t;
			t.SetParentRaw(parent);
			t.m_LocalPosition = st.m_LocalPosition;
			t.m_LocalRotation = st.m_LocalRotation;
			t.m_LocalScale = st.m_LocalScale;
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_GameObject = go;
				go.m_Components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in st.m_Children.ToArray())
				if (!child.m_Destroyed) CloneObjects(child.gameObject, t, map);
			return go;
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			if (src is Behaviour b) ((Behaviour)dst).m_Enabled = b.m_Enabled;
			for (Type type = src.GetType(); type != null && !Player.IsCoreType(type); type = type.BaseType)
			{
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Every field except [NonSerialized] and delegate ones is copied, private
					// unserialized ones too, while Unity copies serialized fields only and leaves
					// the rest at their initial values.
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map, Placeholder.Serialized(f), 0));
				}
			}
		}

		// References into the copied hierarchy are remapped. What a serialized field holds inline is copied as Unity copies
		// it: its arrays, lists and [Serializable] class instances (their serialized fields); other values are shared.
		static object CopyValue(object value, Dictionary<Object, Object> map, bool serialized, int level)
		{
			if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			if (level > 7) return value;
			if (value is Array array)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++)
					copy.SetValue(CopyElement(copy.GetValue(i), map, serialized, level), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object e in list) copy.Add(CopyElement(e, map, serialized, level));
				return copy;
			}
			if (serialized && value != null && Placeholder.SerializableClass(value.GetType()))
			{
				object copy = Activator.CreateInstance(value.GetType(), true);
				for (Type type = value.GetType(); type != typeof(object); type = type.BaseType)
					foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (Placeholder.Serialized(f))
							f.SetValue(copy, CopyValue(f.GetValue(value), map, true, level + 1));
				return copy;
			}
			return value;
		}

		static object CopyElement(object e, Dictionary<Object, Object> map, bool serialized, int level)
		{
			if (e is Object eo) return map.TryGetValue(eo, out Object m) ? m : e;
			return serialized ? CopyValue(e, map, true, level + 1) : e;
		}

		// ---- Destroy ----
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (Alive(obj)) Player.QueueDestroy(obj, t);
		}
		public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
		public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }
		public static void DestroyImmediate(Object obj)
		{
			if (Alive(obj)) Player.DestroyNow(obj);
		}
		/// <summary>
		/// The flag is ignored, and a GameObject marked as an asset is never destroyed here, while
		/// Unity destroys an asset when the flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.m_DontDestroyOnLoad = true;
		}

		// ---- Find ----
		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in Player.Objects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.m_Components)
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) found.Add(c);
			}
			return found.ToArray();
		}
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			Object[] all = FindObjectsOfType(typeof(T));
			T[] result = new T[all.Length];
			Array.Copy(all, result, all.Length);
			return result;
		}
	}
}
