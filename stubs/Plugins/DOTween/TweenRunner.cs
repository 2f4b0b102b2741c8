// Stand-in support shared by the DOTween, HOTween and iTween stand-ins: one hidden runner that advances the live tweens each frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TweenStandIn
{
	// One live tween of any of the three libraries; Step returns true once it has finished.
	public abstract class Job
	{
		internal bool m_Killed;
		internal bool m_Paused;
		internal bool m_Unscaled;				// runs on real time, ignoring Time.timeScale
		internal abstract bool Step(float dt);
		// A tween whose Unity target was destroyed ends silently, as with DOTween's safe mode.
		internal virtual bool TargetGone() { return false; }
	}

	// Linear interpolation, addition and distance for the value types the tweens animate.
	internal sealed class Ops<T>
	{
		public Func<T, T, float, T> Lerp;		// unclamped, so k + t extrapolates for incremental loops
		public Func<T, T, T> Add;
		public Func<T, T, float> Distance;
	}

	internal static class Ops
	{
		public static readonly Ops<float> Floats = new Ops<float> { Lerp = (a, b, t) => a + (b - a) * t, Add = (a, b) => a + b, Distance = (a, b) => Math.Abs(b - a) };
		public static readonly Ops<Vector3> Vectors = new Ops<Vector3> { Lerp = (a, b, t) => a + (b - a) * t, Add = (a, b) => a + b, Distance = (a, b) => (b - a).magnitude };
		public static readonly Ops<Color> Colors = new Ops<Color>
		{
			Lerp = (a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t),
			Add = (a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a),
			Distance = (a, b) => 1f
		};
	}

	public sealed class TweenRunner : MonoBehaviour
	{
		static TweenRunner s_Runner;
		static readonly List<Job> s_Jobs = new List<Job>();
		float m_LastReal;

		internal static List<Job> Jobs { get { return s_Jobs; } }

		internal static void Add(Job job)
		{
			if (s_Runner == null)
			{
				GameObject go = new GameObject("[TweenRunner]");
				DontDestroyOnLoad(go);
				s_Runner = go.AddComponent<TweenRunner>();
				s_Runner.m_LastReal = Time.realtimeSinceStartup;
			}
			s_Jobs.Add(job);
		}

		internal static void Remove(Job job) { s_Jobs.Remove(job); }

		void Update()
		{
			float real = Time.realtimeSinceStartup;
			float dtReal = real - m_LastReal;
			m_LastReal = real;
			foreach (Job job in s_Jobs.ToArray())
			{
				if (job.m_Killed || job.m_Paused)
					continue;
				if (job.TargetGone())
				{
					job.m_Killed = true;
					continue;
				}
				try
				{
					if (job.Step(job.m_Unscaled ? dtReal : Time.deltaTime))
						job.m_Killed = true;
				}
				catch (Exception e)
				{
					job.m_Killed = true;
					Debug.LogException(e);
				}
			}
			s_Jobs.RemoveAll(j => j.m_Killed);
		}
	}
}
