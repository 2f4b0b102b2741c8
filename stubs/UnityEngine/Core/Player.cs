// Stand-in for the Unity engine (UnityEngine.dll): the player loop that the host drives (not a Unity API).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine.StandIn
{
	public static class Player
	{
		/// <summary>What each scene holds: the host registers an action per scene name; LoadLevel runs it.</summary>
		public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, double>> s_Destroys = new List<KeyValuePair<Object, double>>();
		static readonly List<AsyncOperation> s_Loads = new List<AsyncOperation>();
		static readonly Dictionary<(Type, string, int), MethodInfo> s_Messages = new Dictionary<(Type, string, int), MethodInfo>();
		static bool s_QuitSent;
		// A tap's press, lifted after the frame that reads it.
		static bool s_Tap;
		// Unity's fixed time step (Time.fixedDeltaTime) and the game time its FixedUpdates have reached.
		const double FixedStep = 0.02;
		static double s_FixedTime;

		class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public double due;
			public float repeat;
		}

		/// <summary>A placeholder root object (see README.md): the components GetComponent makes on it get their unset fields filled.</summary>
		public static GameObject Blank(string name)
		{
			var go = new GameObject(name, false);
			go.m_Placeholder = true;
			Register(go);
			return go;
		}

		/// <summary>Runs one frame at once.</summary>
		public static void Frame()
		{
			Time.Advance();
			Input.s_Pressed = Input.s_FingerOn && !Input.s_Held;
			Input.s_Lifted = !Input.s_FingerOn && Input.s_Held;
			Input.s_Held = Input.s_FingerOn;
			if (s_Tap) Input.s_FingerOn = s_Tap = false;
			foreach (MonoBehaviour mb in Behaviours())
				if (!mb.m_Started && Live(mb)) { mb.m_Started = true; Send(mb, "Start"); }
			// FixedUpdate once for each fixed step the frame's time has passed (at most a third of a second's, as Unity's maximumDeltaTime).
			s_FixedTime = Math.Max(s_FixedTime, Time.s_Time - 1.0 / 3);
			for (List<MonoBehaviour> fixedOnes = null; s_FixedTime + FixedStep <= Time.s_Time; s_FixedTime += FixedStep)
				foreach (MonoBehaviour mb in fixedOnes ?? (fixedOnes = Behaviours()))
					if (mb.m_Started && Live(mb)) Send(mb, "FixedUpdate");
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.m_Started && Live(mb)) Send(mb, "Update");
			RunInvokes();
			StepCoroutines(false);
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.m_Started && Live(mb)) Send(mb, "LateUpdate");
			StepCoroutines(true);
			RunDestroys();
			RunLoads();
			SendQuit();
		}

		/// <summary>A tap on the screen where the finger was last, as a player's: the next frame reads the mouse button down, the one after it up.</summary>
		public static void TapScreen()
		{
			Input.s_FingerOn = s_Tap = true;
		}

		/// <summary>A finger put on the screen at the point, or moved there: from the next frame the mouse button is down there.</summary>
		public static void Finger(Vector2 screenPosition)
		{
			Input.s_Finger = screenPosition;
			Input.s_FingerOn = true;
		}

		/// <summary>The finger lifted: the next frame reads the mouse button's release.</summary>
		public static void Lift()
		{
			Input.s_FingerOn = false;
		}

		static void SendQuit()
		{
			if (!Application.s_Quit || s_QuitSent) return;
			s_QuitSent = true;
			Broadcast("OnApplicationQuit", null);
		}

		/// <summary>Runs frames paced by Application.targetFrameRate until the time is up or Application.Quit().</summary>
		public static void Run(double seconds)
		{
			var clock = Stopwatch.StartNew();
			while (!Application.s_Quit && clock.Elapsed.TotalSeconds < seconds)
			{
				double start = clock.Elapsed.TotalSeconds;
				Frame();
				int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
				double wait = start + 1.0 / fps - clock.Elapsed.TotalSeconds;
				if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(Math.Min(wait, Math.Max(0, seconds - clock.Elapsed.TotalSeconds))));
			}
			SendQuit();
		}

		/// <summary>Sends OnApplicationPause(paused) to every active behaviour, as a device does when the app goes to the background.</summary>
		public static void Pause(bool paused) { Broadcast("OnApplicationPause", paused); }

		// ---- objects ----
		internal static void Register(GameObject go) { s_Objects.Add(go); }
		internal static List<GameObject> Objects()
		{
			s_Objects.RemoveAll(g => g.m_Destroyed);
			return new List<GameObject>(s_Objects);
		}

		static List<MonoBehaviour> Behaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject go in Objects())
				if (go.activeInHierarchy)
					foreach (Component c in go.m_Components)
						if (c is MonoBehaviour mb && mb.m_Enabled && !mb.m_Destroyed) list.Add(mb);
			return list;
		}
		static bool Live(MonoBehaviour mb) { return !mb.m_Destroyed && mb.m_Enabled && mb.m_GameObject.activeInHierarchy; }

		static void Broadcast(string message, object arg)
		{
			foreach (MonoBehaviour mb in Behaviours())
				if (Live(mb)) Send(mb, message, arg);
		}

		// The stand-in's own classes, whose fields are not copied by Instantiate.
		internal static bool IsCoreType(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform);
		}

		internal static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name, false);
				if (t != null) return t;
			}
			return null;
		}

		// ---- messages ----
		// A method of that name on the type or a base type, private ones too; args = parameter count or -1 for 0 or 1.
		internal static MethodInfo FindMessage(Type type, string name, int args)
		{
			var key = (type, name, args);
			lock (s_Messages)
			{
				if (s_Messages.TryGetValue(key, out MethodInfo found)) return found;
				for (Type t = type; t != null && found == null; t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						int n = m.GetParameters().Length;
						if (m.Name == name && (args < 0 ? n <= 1 : n == args)) { found = m; break; }
					}
				s_Messages[key] = found;
				return found;
			}
		}

		internal static void Send(MonoBehaviour mb, string message, object arg = null)
		{
			MethodInfo m = FindMessage(mb.GetType(), message, arg == null ? 0 : 1);
			if (m != null) Call(mb, m, arg == null ? null : new[] { arg });
		}

		// Calls a handler; its exception is logged and the loop goes on, as in Unity. A returned IEnumerator runs as a coroutine.
		internal static object Call(Component target, MethodInfo m, object[] args)
		{
			try
			{
				object result = m.Invoke(target, args);
				if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
				return result;
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
			return null;
		}

		// ---- activation: Awake / OnEnable / OnDisable after any change of active or enabled state ----
		internal static void Activate(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray()) Activate(go, c);
			foreach (Transform child in go.transform.m_Children.ToArray()) Activate(child.gameObject);
		}

		internal static void Activate(GameObject go, Component c)
		{
			if (!(c is MonoBehaviour mb) || mb.m_Destroyed) return;
			bool active = go.activeInHierarchy;
			if (active && !mb.m_Awoken)
			{
				mb.m_Awoken = true;
				Send(mb, "Awake");
				if (mb.m_Destroyed) return;
				active = go.activeInHierarchy;
			}
			bool on = active && mb.m_Enabled;
			if (on && !mb.m_OnEnableSent) { mb.m_OnEnableSent = true; Send(mb, "OnEnable"); }
			else if (!on && mb.m_OnEnableSent)
			{
				mb.m_OnEnableSent = false;
				if (!active) StopCoroutines(mb, co => true);
				Send(mb, "OnDisable");
			}
		}

		// ---- destroy ----
		internal static void QueueDestroy(Object obj, float delay)
		{
			s_Destroys.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + delay));
		}

		static void RunDestroys()
		{
			var due = s_Destroys.FindAll(p => p.Value <= Time.s_Time);
			s_Destroys.RemoveAll(p => p.Value <= Time.s_Time);
			foreach (var p in due)
				if (p.Key) DestroyNow(p.Key);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is GameObject go)
			{
				if (go.m_IsAsset) return;
				foreach (Transform child in go.transform.m_Children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.m_Components.ToArray()) if (!(c is Transform)) DestroyComponent(c);
				go.transform.SetParentRaw(null);
				go.transform.m_Destroyed = true;
				go.m_Destroyed = true;
			}
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
			else if (obj is Component c) DestroyComponent(c);
			else obj.m_Destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.m_Destroyed) return;
			if (c is MonoBehaviour mb)
			{
				if (mb.m_OnEnableSent) { mb.m_OnEnableSent = false; Send(mb, "OnDisable"); }
				if (mb.m_Awoken) Send(mb, "OnDestroy");
				StopCoroutines(mb, co => true);
				CancelInvokes(mb, null);
			}
			c.m_Destroyed = true;
			c.m_GameObject?.m_Components.Remove(c);
			if (c.m_GameObject != null && c.m_GameObject.m_Placeholder) c.m_GameObject.m_DestroyedTypes.Add(c.GetType());
		}

		// ---- coroutines ----
		internal static void AddCoroutine(Coroutine co)
		{
			s_Coroutines.Add(co);
			Advance(co);
		}

		static void Advance(Coroutine co)
		{
			try
			{
				if (!co.m_Routine.MoveNext()) { co.m_Done = true; return; }
				object wait = co.m_Routine.Current;
				if (wait is IEnumerator nested) wait = co.m_Owner.StartCoroutine(nested);
				co.m_Wait = wait;
				co.m_YieldFrame = Time.frameCount;
				if (wait is WaitForSeconds w) co.m_WaitUntil = Time.s_Time + w.m_Seconds;
			}
			catch (Exception e)
			{
				co.m_Done = true;
				Debug.LogException(e);
			}
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			object wait = co.m_Wait;
			if (wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || Time.frameCount <= co.m_YieldFrame) return false;
			if (wait is WaitForSeconds) return Time.s_Time >= co.m_WaitUntil;
			if (wait is Coroutine c) return c.m_Done;
			if (wait is WWW www) return www.isDone;
			if (wait is AsyncOperation op) return op.isDone;
			return true;
		}

		static void StepCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.m_Done || co.m_Owner.m_Destroyed) { co.m_Done = true; continue; }
				if (Ready(co, endOfFrame)) Advance(co);
			}
			s_Coroutines.RemoveAll(co => co.m_Done);
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine co in s_Coroutines)
				if (co.m_Owner == (object)owner && match(co)) co.m_Done = true;
		}

		// ---- Invoke ----
		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			s_Invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.s_Time + time, repeat = repeat });
		}

		internal static void CancelInvokes(MonoBehaviour owner, string method)
		{
			s_Invokes.RemoveAll(e => e.owner == (object)owner && (method == null || e.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return s_Invokes.Exists(e => e.owner == (object)owner && (method == null || e.method == method));
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry e in s_Invokes.ToArray())
			{
				if (e.due > Time.s_Time || !s_Invokes.Contains(e)) continue;
				if (e.owner.m_Destroyed) { s_Invokes.Remove(e); continue; }
				if (e.repeat > 0f) e.due += e.repeat;
				else if (e.repeat == 0f) e.due = Time.s_Time;
				else s_Invokes.Remove(e);
				MethodInfo m = FindMessage(e.owner.GetType(), e.method, 0);
				if (m == null) Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
				else Call(e.owner, m, null);
			}
		}

		// ---- scenes ----
		internal static AsyncOperation QueueLoad(string name, bool additive)
		{
			var op = new AsyncOperation { m_Level = name, m_Additive = additive, m_Frame = Time.frameCount };
			s_Loads.Add(op);
			return op;
		}

		internal static bool Loading { get { return s_Loads.Count > 0; } }

		// Loads happen at the end of the frame; an async one on a following frame, once its scene may activate.
		static void RunLoads()
		{
			foreach (AsyncOperation op in s_Loads.ToArray())
			{
				if (op.m_Async && op.m_Frame >= Time.frameCount) continue;
				if (!op.allowSceneActivation) { op.m_Progress = 0.9f; continue; }
				s_Loads.Remove(op);
				Load(op.m_Level, op.m_Additive);
				op.m_Progress = 1f;
				op.m_Done = true;
			}
		}

		static void Load(string name, bool additive)
		{
			if (name == null) { Debug.LogError("Application.LoadLevel: no such level"); return; }
			if (!additive)
				foreach (GameObject go in Objects())
					if (go.transform.m_Parent == null && !go.m_DontDestroyOnLoad && !go.m_Destroyed) DestroyNow(go);
			if (Scenes.TryGetValue(name, out Action build))
			{
				try { build(); }
				catch (Exception e) { Debug.LogException(e); }
			}
			if (additive) return;
			int index = LevelIndex(name);
			Application.s_LoadedLevelName = name;
			Application.s_LoadedLevel = index;
			Broadcast("OnLevelWasLoaded", index);
		}

		internal static int LevelIndex(string name)
		{
			int i = 0;
			foreach (string key in Scenes.Keys) { if (key == name) return i; i++; }
			return -1;
		}

		internal static string LevelName(int index)
		{
			int i = 0;
			foreach (string key in Scenes.Keys) { if (i == index) return key; i++; }
			return null;
		}
	}
}
