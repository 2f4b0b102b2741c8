// Stand-in for HOTween (Holoville.HOTween): tweens of named fields/properties set by reflection, on the shared runner;
// each moves linearly to its end value over its duration (after its delay) on Time.time, then runs OnComplete. A tween
// killed by another's OnComplete still takes that update's step, so tweens that end in one update each run their OnComplete.
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;
using TweenStandIn;
using UnityEngine;

namespace Holoville.HOTween.Core
{
	public static class TweenDelegate
	{
		public delegate void TweenCallback();
		public delegate void TweenCallbackWParms(TweenEvent p_callbackData);
	}
}

namespace Holoville.HOTween.Plugins
{
	// A move along waypoints; the tween ends on the last one.
	public class PlugVector3Path
	{
		internal readonly Vector3[] m_Path;
		internal readonly PathType m_PathType;

		public PlugVector3Path(Vector3[] p_path, PathType p_type)
		{
			m_Path = p_path;
			m_PathType = p_type;
		}

		// Point at 0..1 along the waypoints, straight between them.
		internal Vector3 At(float t)
		{
			if (m_Path.Length == 1 || t >= 1f)
				return m_Path[m_Path.Length - 1];
			float f = Math.Max(t, 0f) * (m_Path.Length - 1);
			int i = (int)f;
			return m_Path[i] + (m_Path[i + 1] - m_Path[i]) * (f - i);
		}
	}
}

namespace Holoville.HOTween
{
	public enum EaseType
	{
		Linear, EaseInSine, EaseOutSine, EaseInOutSine, EaseInQuad, EaseOutQuad, EaseInOutQuad, EaseInCubic, EaseOutCubic,
		EaseInOutCubic, EaseInQuart, EaseOutQuart, EaseInOutQuart, EaseInQuint, EaseOutQuint, EaseInOutQuint, EaseInExpo,
		EaseOutExpo, EaseInOutExpo, EaseInCirc, EaseOutCirc, EaseInOutCirc, EaseInElastic, EaseOutElastic, EaseInOutElastic,
		EaseInBack, EaseOutBack, EaseInOutBack, EaseInBounce, EaseOutBounce, EaseInOutBounce, AnimationCurve,
		EaseInStrong, EaseOutStrong, EaseInOutStrong
	}

	public enum LoopType { Restart, Yoyo, Incremental, YoyoInverse }
	public enum PathType { Linear, Curved }

	public class TweenEvent
	{
		public object parms;
		internal TweenEvent(object p_parms) { parms = p_parms; }
	}

	// What a tween is to do: the properties and their end values, id, delay, ease, loops and callbacks.
	public class TweenParms
	{
		internal readonly List<KeyValuePair<string, object>> m_Props = new List<KeyValuePair<string, object>>();
		internal string m_Id = "";
		internal float m_Delay;
		internal EaseType m_Ease = EaseType.EaseOutQuad;
		internal int m_Loops = 1;
		internal LoopType m_LoopType;
		internal TweenDelegate.TweenCallback m_OnComplete;
		internal TweenDelegate.TweenCallbackWParms m_OnCompleteWParms;
		internal object[] m_OnCompleteParms;

		public TweenParms Prop(string p_propName, object p_endValOrPlugin) { m_Props.Add(new KeyValuePair<string, object>(p_propName, p_endValOrPlugin)); return this; }
		public TweenParms Id(string p_id) { m_Id = p_id; return this; }
		public TweenParms Delay(float p_delay) { m_Delay = p_delay; return this; }
		public TweenParms Ease(EaseType p_easeType) { m_Ease = p_easeType; return this; }
		public TweenParms Loops(int p_loops) { m_Loops = p_loops; return this; }
		public TweenParms Loops(int p_loops, LoopType p_loopType) { m_Loops = p_loops; m_LoopType = p_loopType; return this; }
		public TweenParms OnComplete(TweenDelegate.TweenCallback p_function) { m_OnComplete = p_function; return this; }

		public TweenParms OnComplete(TweenDelegate.TweenCallbackWParms p_function, params object[] p_funcParms)
		{
			m_OnCompleteWParms = p_function;
			m_OnCompleteParms = p_funcParms;
			return this;
		}
	}

	public class Tweener : Job
	{
		// One named member of the target: how to read and write it, and the values it goes between.
		sealed class PropTween
		{
			public Func<object> get;
			public Action<object> set;
			public object endValue;
			public object start;
			public object end;
		}

		internal readonly object m_Target;
		internal readonly float m_Duration;
		internal readonly TweenParms m_Parms;
		readonly List<PropTween> m_Props = new List<PropTween>();
		float m_Elapsed;
		bool m_Started;
		// The frame whose OnComplete killed it (-1: none); it ends at its next step after that update.
		internal int m_KillFrame = -1;
		static bool s_Completing;

		internal Tweener(object target, float duration, TweenParms parms)
		{
			m_Target = target;
			m_Duration = duration;
			m_Parms = parms;
			foreach (KeyValuePair<string, object> prop in parms.m_Props)
			{
				PropTween p = Bind(target, prop.Key, prop.Value);
				if (p != null)
					m_Props.Add(p);
			}
			TweenRunner.Add(this);
		}

		// The most derived field or property of that name, public or not; null (with a warning) when there is none.
		static PropTween Bind(object target, string name, object endValue)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			PropTween p = new PropTween { endValue = endValue };
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				PropertyInfo pi = type.GetProperty(name, flags);
				if (pi != null)
				{
					p.get = () => pi.GetValue(target, null);
					p.set = v => pi.SetValue(target, v, null);
					return p;
				}
				FieldInfo fi = type.GetField(name, flags);
				if (fi != null)
				{
					p.get = () => fi.GetValue(target);
					p.set = v => fi.SetValue(target, v);
					return p;
				}
			}
			Debug.LogWarning("HOTween: " + target.GetType().Name + " has no field or property " + name + "; it is not tweened");
			return null;
		}

		internal string Id { get { return m_Parms.m_Id; } }

		internal override bool TargetGone()
		{
			UnityEngine.Object o = m_Target as UnityEngine.Object;
			return !ReferenceEquals(o, null) && o == null;
		}

		internal override bool Step(float dt)
		{
			if (m_KillFrame >= 0 && m_KillFrame != Time.frameCount)
				return true;
			m_Elapsed += dt;
			float t = m_Elapsed - m_Parms.m_Delay;
			if (t < 0f)
				return false;
			if (!m_Started)
			{
				m_Started = true;
				foreach (PropTween p in m_Props)
				{
					p.start = p.get();
					p.end = p.endValue;
				}
			}
			int loops = m_Parms.m_Loops;
			bool done = loops >= 0 && (m_Duration <= 0f || t >= m_Duration * Math.Max(loops, 1));
			int loop = done ? Math.Max(loops, 1) - 1 : m_Duration > 0f ? (int)(t / m_Duration) : 0;
			float frac = done || m_Duration <= 0f ? 1f : (t - loop * m_Duration) / m_Duration;
			float k = frac;
			if ((m_Parms.m_LoopType == LoopType.Yoyo || m_Parms.m_LoopType == LoopType.YoyoInverse) && loop % 2 == 1)
				k = 1f - frac;
			else if (m_Parms.m_LoopType == LoopType.Incremental)
				k = loop + frac;
			foreach (PropTween p in m_Props)
				p.set(Value(p.start, p.end, k));
			if (done)
				Complete();
			return done;
		}

		void Complete()
		{
			s_Completing = true;
			try
			{
				if (m_Parms.m_OnComplete != null)
					m_Parms.m_OnComplete();
				if (m_Parms.m_OnCompleteWParms != null)
					m_Parms.m_OnCompleteWParms(new TweenEvent(m_Parms.m_OnCompleteParms));
			}
			finally
			{
				s_Completing = false;
			}
		}

		internal void Kill()
		{
			if (s_Completing)
				m_KillFrame = Time.frameCount;
			else
				m_Killed = true;
		}

		// The value at k (0 start, 1 end; beyond 1 for incremental loops); a path plugin gives its waypoint.
		static object Value(object start, object end, float k)
		{
			PlugVector3Path path = end as PlugVector3Path;
			if (path != null)
				return path.At(k);
			if (end is Vector3)
				return Ops.Vectors.Lerp((Vector3)start, (Vector3)end, k);
			if (end is Color)
				return Ops.Colors.Lerp((Color)start, (Color)end, k);
			if (end is float)
				return Ops.Floats.Lerp(Convert.ToSingle(start), (float)end, k);
			if (end is int)
				return (int)Math.Round(Ops.Floats.Lerp(Convert.ToSingle(start), (int)end, k));
			if (end is Quaternion)
				return Quaternion.Slerp((Quaternion)start, (Quaternion)end, Math.Min(k, 1f));
			return k >= 1f ? end : start;
		}

		public void Play() { m_Paused = false; }

		internal void Restart()
		{
			m_Elapsed = 0f;
			if (m_Started)
				foreach (PropTween p in m_Props)
					p.set(p.start);
			m_Paused = false;
		}
	}

	public static class HOTween
	{
		public static Tweener To(object p_target, float p_duration, TweenParms p_parms)
		{
			return new Tweener(p_target, p_duration, p_parms);
		}

		static List<Tweener> Live(Predicate<Tweener> match)
		{
			List<Tweener> list = new List<Tweener>();
			foreach (Job job in TweenRunner.Jobs)
			{
				Tweener t = job as Tweener;
				if (t != null && !t.m_Killed && t.m_KillFrame < 0 && (match == null || match(t)))
					list.Add(t);
			}
			return list;
		}

		static int Each(Predicate<Tweener> match, Action<Tweener> action)
		{
			List<Tweener> list = Live(match);
			foreach (Tweener t in list)
				action(t);
			return list.Count;
		}

		public static int Kill() { return Each(null, t => t.Kill()); }
		public static int Kill(Tweener p_tweener) { return Each(t => t == p_tweener, t => t.Kill()); }
		public static int Kill(string p_id) { return Each(t => t.Id == p_id, t => t.Kill()); }
		public static int Kill(object p_target) { return Each(t => Equals(t.m_Target, p_target), t => t.Kill()); }
		public static int Pause(string p_id) { return Each(t => t.Id == p_id, t => t.m_Paused = true); }
		public static int Play(string p_id) { return Each(t => t.Id == p_id, t => t.m_Paused = false); }
		public static int Restart(string p_id) { return Each(t => t.Id == p_id, t => t.Restart()); }
		public static bool IsTweening(string p_id) { return Live(t => t.Id == p_id && !t.m_Paused).Count > 0; }
	}
}

// Global namespace, as the code names them without an import. The editor-set tweens of a GameObject (HOTween's visual editor); the stand-in keeps the data and makes no tweens from it.
public class HOTweenManager : MonoBehaviour
{
	[Serializable]
	public class HOTweenData
	{
		public string id = "";
		public Holoville.HOTween.EaseType easeType = Holoville.HOTween.EaseType.EaseOutQuad;
		public AnimationCurve animationCurve;
	}
}

public class HOTweenComponent : MonoBehaviour
{
	public List<HOTweenManager.HOTweenData> tweenDatas = new List<HOTweenManager.HOTweenData>();
	public List<Holoville.HOTween.Tweener> generatedTweeners = new List<Holoville.HOTween.Tweener>();
}
