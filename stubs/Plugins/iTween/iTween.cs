// Stand-in for iTween: tweens described by a Hashtable of settings, on the shared runner; each moves linearly to its end
// value over "time" (or at "speed") after "delay" on Time.time, then SendMessages "oncomplete" to "oncompletetarget".
using System;
using System.Collections;
using TweenStandIn;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInQuart, easeOutQuart,
		easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint, easeInSine, easeOutSine, easeInOutSine, easeInExpo,
		easeOutExpo, easeInOutExpo, easeInCirc, easeOutCirc, easeInOutCirc, linear, spring, easeInBounce, easeOutBounce,
		easeInOutBounce, easeInBack, easeOutBack, easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic, punch
	}

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2)
			table[args[i]] = args[i + 1];
		return table;
	}

	// One iTween: the settings (keys lower-cased), the value it reads and writes, and where it goes.
	sealed class Run : Job
	{
		public GameObject go;
		public Hashtable args = new Hashtable();
		public Func<object> get;
		public Action<object> set;
		public Func<object, object> makeEnd;		// end from the start value
		public Func<object, object> makeStart;		// start from the current value (ScaleFrom), else the current value
		public Vector3[] path;
		public bool restore;						// ends back where it started (shake)
		public bool sendValue;						// onupdate gets the current value (ValueTo)
		object m_Start;
		object m_End;
		float m_Time;
		float m_Elapsed;
		bool m_Started;

		internal override bool TargetGone() { return go == null; }

		internal override bool Step(float dt)
		{
			m_Elapsed += dt;
			float t = m_Elapsed - Float("delay", 0f);
			if (t < 0f)
				return false;
			if (!m_Started)
			{
				m_Started = true;
				object current = get();
				m_Start = makeStart != null ? makeStart(current) : current;
				m_End = restore ? current : makeEnd(current);
				m_Time = Float("time", 1f);
				if (args.ContainsKey("speed") && m_Start is Vector3)
				{
					float speed = Float("speed", 1f);
					m_Time = speed > 0f ? ((Vector3)m_End - (Vector3)m_Start).magnitude / speed : 0f;
				}
				Send("onstart", null);
			}
			float k = m_Time > 0f ? Math.Min(t / m_Time, 1f) : 1f;
			object value = k >= 1f ? m_End : Lerp(k);
			set(value);
			Send("onupdate", sendValue ? value : null);
			if (k < 1f)
				return false;
			Send("oncomplete", null);
			return true;
		}

		object Lerp(float k)
		{
			if (path != null)
			{
				float f = k * (path.Length - 1);
				int i = Math.Min((int)f, path.Length - 2);
				return path[i] + (path[i + 1] - path[i]) * (f - i);
			}
			if (m_End is Vector3)
				return Ops.Vectors.Lerp((Vector3)m_Start, (Vector3)m_End, k);
			if (m_End is Color)
				return Ops.Colors.Lerp((Color)m_Start, (Color)m_End, k);
			if (m_End is int)
				return (int)Math.Round(Ops.Floats.Lerp(Convert.ToSingle(m_Start), (int)m_End, k));
			return Ops.Floats.Lerp(Convert.ToSingle(m_Start), Convert.ToSingle(m_End), k);
		}

		public float Float(string key, float fallback) { return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : fallback; }

		// "<kind>" names a method on "<kind>target" (default the tweened object), called with "<kind>params"
		// (the current value for onupdate).
		void Send(string kind, object value)
		{
			string method = args[kind] as string;
			if (method == null)
				return;
			GameObject target = args[kind + "target"] as GameObject ?? go;
			object parms = args.ContainsKey(kind + "params") ? args[kind + "params"] : value;
			if (target != null)
				target.SendMessage(method, parms, SendMessageOptions.DontRequireReceiver);
		}
	}

	static Run Begin(GameObject target, Hashtable args)
	{
		Run run = new Run { go = target };
		foreach (DictionaryEntry e in args)
			run.args[e.Key.ToString().ToLowerInvariant()] = e.Value;
		return run;
	}

	static void Go(Run run)
	{
		TweenRunner.Add(run);
	}

	// Replaces the axes the settings give ("x", "y", "z", each a number) in v.
	static Vector3 Axes(Run run, Vector3 v, bool add)
	{
		if (run.args.ContainsKey("x")) v.x = (add ? v.x : 0f) + run.Float("x", 0f);
		if (run.args.ContainsKey("y")) v.y = (add ? v.y : 0f) + run.Float("y", 0f);
		if (run.args.ContainsKey("z")) v.z = (add ? v.z : 0f) + run.Float("z", 0f);
		return v;
	}

	static bool IsLocal(Run run, bool fallback) { return run.args.ContainsKey("islocal") ? (bool)run.args["islocal"] : fallback; }

	static void Position(Run run)
	{
		Transform tr = run.go.transform;
		if (IsLocal(run, false))
		{
			run.get = () => tr.localPosition;
			run.set = v => tr.localPosition = (Vector3)v;
		}
		else
		{
			run.get = () => tr.position;
			run.set = v => tr.position = (Vector3)v;
		}
	}

	static void Scale(Run run)
	{
		Transform tr = run.go.transform;
		run.get = () => tr.localScale;
		run.set = v => tr.localScale = (Vector3)v;
	}

	// "position" (a Vector3 or a Transform), "path" (waypoints, ending on the last), or "x"/"y"/"z".
	public static void MoveTo(GameObject target, Hashtable args)
	{
		Run run = Begin(target, args);
		Position(run);
		object position = run.args["position"];
		Vector3[] path = run.args["path"] as Vector3[];
		if (path != null && path.Length > 0)
		{
			run.path = path.Length > 1 ? path : null;
			run.makeEnd = c => path[path.Length - 1];
		}
		else if (position is Transform)
			run.makeEnd = c => IsLocal(run, false) ? ((Transform)position).localPosition : ((Transform)position).position;
		else if (position is Vector3)
			run.makeEnd = c => position;
		else
			run.makeEnd = c => Axes(run, (Vector3)c, false);
		Go(run);
	}

	// Moves by "x"/"y"/"z" (or "amount") along the object's own axes.
	public static void MoveBy(GameObject target, Hashtable args)
	{
		Run run = Begin(target, args);
		Position(run);
		Transform tr = target.transform;
		run.makeEnd = c =>
		{
			Vector3 amount = run.args["amount"] is Vector3 ? (Vector3)run.args["amount"] : Axes(run, Vector3.zero, true);
			return (Vector3)c + tr.TransformDirection(amount);
		};
		Go(run);
	}

	// "scale" (a Vector3) or "x"/"y"/"z".
	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Run run = Begin(target, args);
		Scale(run);
		run.makeEnd = c => run.args["scale"] is Vector3 ? run.args["scale"] : Axes(run, (Vector3)c, false);
		Go(run);
	}

	// Jumps to the given scale and tweens back to the current one.
	public static void ScaleFrom(GameObject target, Hashtable args)
	{
		Run run = Begin(target, args);
		Scale(run);
		run.makeStart = c => run.args["scale"] is Vector3 ? run.args["scale"] : Axes(run, (Vector3)c, false);
		object original = run.get();
		run.makeEnd = c => original;
		run.set(run.makeStart(original));
		Go(run);
	}

	// Euler angles: "rotation" (a Vector3) or "x"/"y"/"z"; world unless "islocal".
	public static void RotateTo(GameObject target, Hashtable args)
	{
		Run run = Begin(target, args);
		Transform tr = target.transform;
		if (IsLocal(run, false))
		{
			run.get = () => tr.localEulerAngles;
			run.set = v => tr.localEulerAngles = (Vector3)v;
		}
		else
		{
			run.get = () => tr.eulerAngles;
			run.set = v => tr.eulerAngles = (Vector3)v;
		}
		run.makeEnd = c => run.args["rotation"] is Vector3 ? run.args["rotation"] : Axes(run, (Vector3)c, false);
		Go(run);
	}

	// Counts from "from" to "to" (int, float, Vector3 or Color), sending each value to "onupdate".
	public static void ValueTo(GameObject target, Hashtable args)
	{
		Run run = Begin(target, args);
		object to = run.args["to"];
		object value = run.args["from"];
		run.get = () => value;
		run.set = v => value = v;
		run.makeEnd = c => to;
		run.sendValue = true;
		Go(run);
	}

	// Shakes by "amount" and ends where it started (the shake itself is not simulated).
	public static void ShakePosition(GameObject target, Hashtable args)
	{
		Run run = Begin(target, args);
		Position(run);
		run.restore = true;
		Go(run);
	}

	// Stops every iTween on the object; no callbacks run.
	public static void Stop(GameObject target)
	{
		foreach (Job job in TweenRunner.Jobs)
		{
			Run run = job as Run;
			if (run != null && run.go == target)
				run.m_Killed = true;
		}
	}
}
