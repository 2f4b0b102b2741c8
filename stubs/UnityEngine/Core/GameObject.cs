// Stand-in for the Unity engine (UnityEngine.dll): GameObject (active state, components, Find, tags, messages).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_DontDestroyOnLoad;
		internal bool m_IsAsset;            // a loaded prefab: not in the scene, gets no messages
		internal bool m_Placeholder;        // blank prefab, its clones and the children made for it
		internal int m_PlaceholderDepth;
		internal readonly List<Type> m_DestroyedTypes = new List<Type>();   // a placeholder's components destroyed: not made again
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components) AddComponent(t);
		}

		internal GameObject(string name, bool register)
		{
			this.name = name;
			var t = new Transform();
			t.m_GameObject = this;
			m_Components.Add(t);
			if (register) Player.Register(this);
		}

		public Transform transform { get { return (Transform)m_Components[0]; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted and compared in this stub; Unity throws for a tag not defined in
		/// the project, and CompareTag logs an error for one.
		/// </summary>
		public string tag { get { return m_Tag; } set { m_Tag = value; } }
		/// <summary>
		/// No range check in this stub; Unity accepts only layers 0 to 31 and reports an error for
		/// others.
		/// </summary>
		public int layer { get; set; }
		public bool CompareTag(string tag) { return m_Tag == tag; }

		// ---- active state ----
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.m_Parent)
					if (!t.gameObject.m_ActiveSelf) return false;
				return !m_IsAsset && !m_Destroyed;
			}
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			m_ActiveSelf = value;
			Player.Activate(this);
		}

		// ---- components ----
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className)
		{
			Type type = Player.FindType(className);
			if (type == null) { Debug.LogError("AddComponent: class '" + className + "' not found"); return null; }
			return AddComponent(type);
		}
		public Component AddComponent(Type componentType) { return AddComponent(componentType, false); }
		// A component added at run time has only what its own code sets; a placeholder's part (made by GetComponent)
		// gets its unset fields filled.
		internal Component AddComponent(Type componentType, bool part)
		{
			if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType)) return null;
			if (componentType == typeof(Transform)) return transform;
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (t != null && FindComponent(t) == null) AddComponent(t, part);
			var c = (Component)Activator.CreateInstance(componentType, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			if (part) Placeholder.Fill(c);
			if (activeInHierarchy) Player.Activate(this, c);
			return c;
		}

		internal Component FindComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			Component c = FindComponent(type);
			// On a placeholder object, a missing component is created and filled here unless its
			// type is excluded or was destroyed there; Unity's GetComponent never adds a component
			// and returns null when none is found.
			if (c == null && m_Placeholder && Placeholder.CanAdd(type) && !Placeholder.AddedByName(type) && !m_DestroyedTypes.Exists(type.IsAssignableFrom))
				c = AddComponent(type, true);
			return c;
		}
		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && c.GetType().Name == type) return c;
			return null;
		}

		public Component[] GetComponents(Type type) { return Collect<Component>(type, false, true, false); }
		public T[] GetComponents<T>() { return Collect<T>(typeof(T), false, true, false); }

		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public Component GetComponentInChildren(Type type)
		{
			Component[] all = Collect<Component>(type, true, false, false);
			return all.Length > 0 ? all[0] : null;
		}
		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return Collect<Component>(type, true, includeInactive, false); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Collect<T>(typeof(T), true, includeInactive, false); }

		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public Component GetComponentInParent(Type type)
		{
			Component[] all = Collect<Component>(type, false, false, true);
			return all.Length > 0 ? all[0] : null;
		}
		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
		public T[] GetComponentsInParent<T>(bool includeInactive) { return Collect<T>(typeof(T), false, includeInactive, true); }

		T[] Collect<T>(Type type, bool children, bool includeInactive, bool parents)
		{
			var found = new List<T>();
			var objects = new List<GameObject>();
			if (children) GatherChildren(this, objects);
			else if (parents) for (Transform t = transform; t != null; t = t.m_Parent) objects.Add(t.gameObject);
			else objects.Add(this);
			foreach (GameObject go in objects)
			{
				if (!includeInactive && (children || parents) && !go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components)
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) found.Add((T)(object)c);
			}
			return found.ToArray();
		}

		static void GatherChildren(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach (Transform child in go.transform.m_Children) if (!child.m_Destroyed) GatherChildren(child.gameObject, into);
		}

		// Unity 4 shortcut properties.
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		// ---- find ----
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			if (name.Contains("/"))
			{
				// "/A/B" starts at a root object, "A/B" at any object named A.
				bool fromRoot = name.StartsWith("/");
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string first = slash < 0 ? path : path.Substring(0, slash);
				foreach (GameObject go in Player.Objects())
				{
					if ((fromRoot && go.transform.m_Parent != null) || go.name != first || !go.activeInHierarchy) continue;
					if (slash < 0) return go;
					Transform t = go.transform.Find(path.Substring(slash + 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			foreach (GameObject go in Player.Objects())
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}
		/// <summary>
		/// An unknown tag just matches nothing in this stub and gives an empty array; Unity throws
		/// for a tag that is not defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var found = new List<GameObject>();
			foreach (GameObject go in Player.Objects())
				if (go.m_Tag == tag && go.activeInHierarchy) found.Add(go);
			return found.ToArray();
		}

		// ---- messages ----
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = activeInHierarchy && Deliver(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			var objects = new List<GameObject>();
			GatherChildren(this, objects);
			bool received = false;
			foreach (GameObject go in objects)
				if (go.activeInHierarchy) received |= Deliver(go, methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			for (Transform t = transform; t != null; t = t.m_Parent)
				if (t.gameObject.activeInHierarchy) received |= Deliver(t.gameObject, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
		}

		static bool Deliver(GameObject go, string methodName, object value)
		{
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				if (c.m_Destroyed || !(c is MonoBehaviour)) continue;
				MethodInfo m = Player.FindMessage(c.GetType(), methodName, -1);
				if (m == null) continue;
				received = true;
				Player.Call(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
			}
			return received;
		}
	}
}
