// Stand-in for DOTween (DG.Tweening): tweens and sequences on the shared runner; a tween moves linearly from its start value
// to its end value over its duration (after its delay) on Time.time, then runs OnComplete. Eases are kept but not applied.
using System;
using System.Collections.Generic;
using TweenStandIn;
using UnityEngine;

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
	using DG.Tweening.Core;

	public delegate void TweenCallback();

	public enum Ease
	{
		Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InQuart, OutQuart,
		InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc, InElastic, OutElastic,
		InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce, Flash, InFlash, OutFlash, InOutFlash,
		INTERNAL_Zero, INTERNAL_Custom
	}

	public enum LoopType { Restart, Yoyo, Incremental }
	public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
	public enum LogBehaviour { Default, Verbose, ErrorsOnly }

	public abstract class Tween : Job
	{
		internal object m_Id;
		internal object m_Target;
		internal float m_Delay;
		internal float m_Duration;
		internal float m_Elapsed;
		internal int m_Loops = 1;
		internal LoopType m_LoopType;
		internal Ease m_Ease = Ease.OutQuad;
		internal AnimationCurve m_EaseCurve;
		internal bool m_Started;
		internal bool m_Complete;
		internal TweenCallback m_OnComplete;

		internal override bool Step(float dt)
		{
			m_Elapsed += dt;
			return Goto(m_Elapsed);
		}

		internal override bool TargetGone()
		{
			UnityEngine.Object o = m_Target as UnityEngine.Object;
			return !ReferenceEquals(o, null) && o == null;
		}

		// Places the tween at `time` seconds after it was made (delay included); true once it has completed.
		internal bool Goto(float time)
		{
			if (m_Complete)
				return true;
			if (time < m_Delay)
				return false;
			if (!m_Started)
			{
				m_Started = true;
				Startup();
			}
			float t = time - m_Delay;
			bool done = m_Loops >= 0 && (m_Duration <= 0f || t >= m_Duration * m_Loops);
			int loop = 0;
			float frac = 1f;
			if (done)
				loop = Math.Max(m_Loops, 1) - 1;
			else if (m_Duration > 0f)
			{
				loop = (int)(t / m_Duration);
				frac = (t - loop * m_Duration) / m_Duration;
			}
			Apply(loop, frac, done);
			if (done)
			{
				m_Complete = true;
				if (m_OnComplete != null)
					m_OnComplete();
			}
			return done;
		}

		internal float FullDuration { get { return m_Delay + m_Duration * Math.Max(m_Loops, 1); } }
		internal abstract void Startup();
		internal abstract void Apply(int loop, float frac, bool done);

		internal virtual void Rewind()
		{
			m_Elapsed = 0f;
			m_Started = false;
			m_Complete = false;
		}

		public void Kill(bool complete = false)
		{
			if (m_Killed)
				return;
			if (complete && m_Loops >= 0)
				Goto(float.MaxValue);
			m_Killed = true;
		}
	}

	public abstract class Tweener : Tween
	{
		internal bool m_Relative;
		internal bool m_From;
		internal bool m_FromRelative;
		internal float m_Speed = -1f;				// >= 0 once SetSpeedBased: the duration is then distance / speed
	}

	// A tween of one value of type T, read and written through a getter and a setter.
	internal sealed class TweenerCore<T> : Tweener
	{
		readonly DOGetter<T> m_Getter;
		readonly DOSetter<T> m_Setter;
		readonly Ops<T> m_Ops;
		readonly T m_EndValue;
		readonly Func<T, T> m_MakeEnd;				// end from the start value (ToAlpha)
		T m_Start;
		T m_End;

		internal TweenerCore(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Ops<T> ops, Func<T, T> makeEnd = null)
		{
			m_Target = target;
			m_Getter = getter;
			m_Setter = setter;
			m_EndValue = endValue;
			m_Duration = duration;
			m_Ops = ops;
			m_MakeEnd = makeEnd;
			TweenRunner.Add(this);
		}

		internal override void Startup()
		{
			T current = m_Getter();
			T end = m_MakeEnd != null ? m_MakeEnd(current) : m_EndValue;
			if (m_From)
			{
				m_Start = m_FromRelative ? m_Ops.Add(current, end) : end;
				m_End = current;
			}
			else
			{
				m_Start = current;
				m_End = m_Relative ? m_Ops.Add(current, end) : end;
			}
			if (m_Speed >= 0f)
				m_Duration = m_Speed > 0f ? m_Ops.Distance(m_Start, m_End) / m_Speed : 0f;
		}

		internal override void Apply(int loop, float frac, bool done)
		{
			float k = frac;
			if (m_LoopType == LoopType.Yoyo && loop % 2 == 1)
				k = 1f - frac;
			else if (m_LoopType == LoopType.Incremental)
				k = loop + frac;
			m_Setter(m_Ops.Lerp(m_Start, m_End, k));
		}
	}

	// Parts laid out on a time line: tweens (appended or joined), intervals and callbacks, played in order.
	public sealed class Sequence : Tween
	{
		sealed class Part
		{
			public float at;
			public Tween tween;
			public TweenCallback callback;
			public bool done;
		}

		readonly List<Part> m_Parts = new List<Part>();
		float m_LastStart;
		int m_Loop;

		internal Sequence()
		{
			TweenRunner.Add(this);
		}

		internal Sequence Add(float at, Tween tween, TweenCallback callback)
		{
			if (tween != null)
			{
				TweenRunner.Remove(tween);			// the sequence plays it from now on
				m_Duration = Math.Max(m_Duration, at + tween.FullDuration);
			}
			m_Parts.Add(new Part { at = at, tween = tween, callback = callback });
			return this;
		}

		internal Sequence Append(Tween tween) { m_LastStart = m_Duration; return Add(m_Duration, tween, null); }
		internal Sequence Join(Tween tween) { return Add(m_LastStart, tween, null); }
		internal Sequence AppendInterval(float interval) { m_Duration += interval; return this; }
		internal Sequence AppendCallback(TweenCallback callback) { return Add(m_Duration, null, callback); }

		internal override void Startup() { }

		internal override void Apply(int loop, float frac, bool done)
		{
			while (m_Loop < loop)
			{
				Advance(float.MaxValue);
				foreach (Part part in m_Parts)
				{
					part.done = false;
					if (part.tween != null)
						part.tween.Rewind();
				}
				m_Loop++;
			}
			Advance(done ? float.MaxValue : frac * m_Duration);
		}

		void Advance(float local)
		{
			foreach (Part part in m_Parts)
			{
				if (part.done || local < part.at)
					continue;
				if (part.tween == null)
				{
					part.done = true;
					part.callback();
				}
				else if (!part.tween.m_Killed)
					part.done = part.tween.Goto(local == float.MaxValue ? local : local - part.at);
			}
		}

		internal override void Rewind()
		{
			base.Rewind();
			m_Loop = 0;
			foreach (Part part in m_Parts)
			{
				part.done = false;
				if (part.tween != null)
					part.tween.Rewind();
			}
		}
	}

	// Settings to hand to several tweens with SetAs.
	public class TweenParams
	{
		internal object m_Id;
		internal TweenCallback m_OnComplete;
		internal bool m_Unscaled;

		public TweenParams SetId(object id) { m_Id = id; return this; }
		public TweenParams OnComplete(TweenCallback action) { m_OnComplete = action; return this; }
		public TweenParams SetUpdate(bool isIndependentUpdate) { m_Unscaled = isIndependentUpdate; return this; }
	}

	public static class DOTween
	{
		/// <summary>
		/// Does nothing in this stub and ignores its arguments, unlike DOTween, whose Init sets up
		/// its engine and applies the given recycling, safe mode and log settings.
		/// </summary>
		public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) { }

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return new TweenerCore<float>(null, getter, setter, endValue, duration, Ops.Floats);
		}

		public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			return new TweenerCore<Vector3>(null, getter, setter, endValue, duration, Ops.Vectors);
		}

		public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			return new TweenerCore<Color>(null, getter, setter, endValue, duration, Ops.Colors);
		}

		// A virtual tween: no target, just calls setter with values from startValue to endValue.
		public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
		{
			return new TweenerCore<float>(null, () => startValue, setter, endValue, duration, Ops.Floats);
		}

		public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
		{
			return new TweenerCore<Color>(null, getter, setter, default(Color), duration, Ops.Colors, c => new Color(c.r, c.g, c.b, endValue));
		}

		public static Sequence Sequence() { return new Sequence(); }

		// Kills the live tweens whose target or id is targetOrId; returns how many.
		public static int Kill(object targetOrId, bool complete = false)
		{
			int count = 0;
			foreach (Tween t in Live())
			{
				if (Equals(t.m_Target, targetOrId) || Equals(t.m_Id, targetOrId))
				{
					t.Kill(complete);
					count++;
				}
			}
			return count;
		}

		// The tweens playing now, or null when none is.
		public static List<Tween> PlayingTweens()
		{
			List<Tween> list = Live().FindAll(t => !t.m_Paused);
			return list.Count > 0 ? list : null;
		}

		internal static List<Tween> Live()
		{
			List<Tween> list = new List<Tween>();
			foreach (Job job in TweenRunner.Jobs)
			{
				Tween t = job as Tween;
				if (t != null && !t.m_Killed && !t.m_Complete)
					list.Add(t);
			}
			return list;
		}

		// Sets the paused state of target's live tweens, or flips it where paused is null; returns how many.
		internal static int SetPaused(object target, bool? paused)
		{
			int count = 0;
			foreach (Tween t in Live())
			{
				if (Equals(t.m_Target, target))
				{
					t.m_Paused = paused ?? !t.m_Paused;
					count++;
				}
			}
			return count;
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.m_Ease = ease; return t; }
		public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween { t.m_Ease = ease; return t; }
		public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween { t.m_Ease = Ease.INTERNAL_Custom; t.m_EaseCurve = animCurve; return t; }
		public static T SetLoops<T>(this T t, int loops) where T : Tween { t.m_Loops = loops; return t; }
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.m_Loops = loops; t.m_LoopType = loopType; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.m_Delay = delay; return t; }
		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.m_Unscaled = isIndependentUpdate; return t; }
		public static T SetId<T>(this T t, object id) where T : Tween { t.m_Id = id; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.m_OnComplete = action; return t; }

		public static T SetAs<T>(this T t, TweenParams tweenParams) where T : Tween
		{
			t.m_Id = tweenParams.m_Id;
			t.m_OnComplete = tweenParams.m_OnComplete;
			t.m_Unscaled = tweenParams.m_Unscaled;
			return t;
		}

		public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tweener { t.m_Relative = isRelative; return t; }
		public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tweener { t.m_Speed = isSpeedBased ? t.m_Duration : -1f; return t; }
		public static T From<T>(this T t, bool isRelative) where T : Tweener { t.m_From = true; t.m_FromRelative = isRelative; return t; }

		// Colour option: alphaOnly would tween the alpha alone; src passes false only, which is the plain colour tween.
		public static Tweener SetOptions(this Tweener t, bool alphaOnly) { return t; }

		public static Sequence Append(this Sequence s, Tween t) { return s.Append(t); }
		public static Sequence Join(this Sequence s, Tween t) { return s.Join(t); }
		public static Sequence AppendInterval(this Sequence s, float interval) { return s.AppendInterval(interval); }
		public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { return s.AppendCallback(callback); }
	}

	// The DO... shortcuts on Unity objects; the object is the tween's target (DOKill finds tweens by it).
	public static class ShortcutExtensions
	{
		static float Snap(float v, bool snapping) { return snapping ? (float)Math.Round(v) : v; }
		static Vector3 Snap(Vector3 v, bool snapping) { return snapping ? new Vector3(Snap(v.x, true), Snap(v.y, true), Snap(v.z, true)) : v; }

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return new TweenerCore<Vector3>(target, () => target.position, x => target.position = Snap(x, snapping), endValue, duration, Ops.Vectors);
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return new TweenerCore<Vector3>(target, () => target.localPosition, x => target.localPosition = Snap(x, snapping), endValue, duration, Ops.Vectors);
		}

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return new TweenerCore<float>(target, () => target.localPosition.x, x =>
			{
				Vector3 p = target.localPosition;
				p.x = Snap(x, snapping);
				target.localPosition = p;
			}, endValue, duration, Ops.Floats);
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return new TweenerCore<float>(target, () => target.localPosition.y, y =>
			{
				Vector3 p = target.localPosition;
				p.y = Snap(y, snapping);
				target.localPosition = p;
			}, endValue, duration, Ops.Floats);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return new TweenerCore<Vector3>(target, () => target.localScale, x => target.localScale = x, endValue, duration, Ops.Vectors);
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tweener DOScaleX(this Transform target, float endValue, float duration)
		{
			return new TweenerCore<float>(target, () => target.localScale.x, x =>
			{
				Vector3 s = target.localScale;
				s.x = x;
				target.localScale = s;
			}, endValue, duration, Ops.Floats);
		}

		public static Tweener DOScaleY(this Transform target, float endValue, float duration)
		{
			return new TweenerCore<float>(target, () => target.localScale.y, y =>
			{
				Vector3 s = target.localScale;
				s.y = y;
				target.localScale = s;
			}, endValue, duration, Ops.Floats);
		}

		// Euler angles; LocalAxisAdd adds endValue to the current local rotation.
		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			// Every mode except LocalAxisAdd tweens toward an absolute Euler target, lerped one
			// component at a time here. In DOTween, Fast takes the shortest way round and
			// WorldAxisAdd adds endValue in world space.
			Tweener t = new TweenerCore<Vector3>(target, () => target.localEulerAngles, x => target.localEulerAngles = x, endValue, duration, Ops.Vectors);
			t.m_Relative = mode == RotateMode.LocalAxisAdd;
			return t;
		}

		// Shakes around the local position and ends where it started (the shake itself is not simulated).
		public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength)
		{
			Tweener t = new TweenerCore<Vector3>(target, () => target.localPosition, x => target.localPosition = x, Vector3.zero, duration, Ops.Vectors);
			t.m_Relative = true;
			return t;
		}

		public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
		public static int DOTogglePause(this Component target) { return DOTween.SetPaused(target, null); }
		public static int DOPause(this Component target) { return DOTween.SetPaused(target, true); }
		public static int DOPlay(this Component target) { return DOTween.SetPaused(target, false); }
	}
}
