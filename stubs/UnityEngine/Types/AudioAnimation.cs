// Stand-in for the Unity engine (UnityEngine.dll): audio and animation components that keep their state on the game clock (no sound, no posing).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public class AudioClip : Object
	{
		public int samples;
		public int frequency = 44100;
		public int channels = 2;
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
		/// <summary>
		/// Keeps only the name and sizes: _3D and stream are ignored and no sample data is held.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			AudioClip c = new AudioClip();
			c.name = name; c.samples = lengthSamples; c.channels = channels; c.frequency = frequency;
			return c;
		}
	}

	// Plays silently: isPlaying stays true for the clip's length (forever when looping).
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		public int priority = 128;
		float m_Start = -1f, m_PausedAt = -1f;

		float Elapsed { get { return m_PausedAt >= 0 ? m_PausedAt : Time.time - m_Start; } }
		public bool isPlaying
		{
			get
			{
				if (m_Start < 0 || m_PausedAt >= 0 || clip == null) return false;
				return loop || Elapsed * Math.Abs(pitch) < clip.length;
			}
		}
		public float time
		{
			get { if (m_Start < 0 || clip == null) return 0f; float t = Elapsed * Math.Abs(pitch); return loop && clip.length > 0 ? t % clip.length : Math.Min(t, clip.length); }
			set { if (m_Start >= 0) m_Start = Time.time - value / Math.Max(Math.Abs(pitch), 1e-6f); }
		}
		public void Play() { if (clip != null) { m_Start = Time.time; m_PausedAt = -1f; } }
		public void PlayDelayed(float delay) { if (clip != null) { m_Start = Time.time + delay; m_PausedAt = -1f; } }
		public void Stop() { m_Start = -1f; m_PausedAt = -1f; }
		public void Pause() { if (m_Start >= 0 && m_PausedAt < 0) m_PausedAt = Time.time - m_Start; }
		public void UnPause() { if (m_PausedAt >= 0) { m_Start = Time.time - m_PausedAt; m_PausedAt = -1f; } }
		/// <summary>
		/// Empty in this stub: nothing plays and isPlaying and time are left as they were, while
		/// Unity plays the clip once through this source.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		/// <summary>
		/// Unity makes a temporary object with an AudioSource that plays the clip and is then
		/// destroyed; this stub makes nothing.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}

	public class AnimationClip : Object
	{
		public float length;
		public float frameRate = 60f;
		public WrapMode wrapMode;
	}

	public class AnimationState
	{
		internal float m_Start = -1f;
		internal Animation m_Owner;
		public AnimationClip clip;
		public string name;
		public float speed = 1f;
		public float weight;
		public WrapMode wrapMode;
		public int layer;
		public float length { get { return clip != null ? clip.length : 0f; } }
		public bool enabled { get { return m_Start >= 0; } set { if (value && m_Start < 0) m_Start = Time.time; else if (!value) m_Start = -1f; } }
		public float time
		{
			get { return m_Start < 0 ? 0f : (Time.time - m_Start) * speed; }
			set { m_Start = Time.time - (speed != 0 ? value / speed : 0f); }
		}
		public float normalizedTime { get { return length > 0 ? time / length : 0f; } set { time = value * length; } }
		internal WrapMode Mode { get { return wrapMode != WrapMode.Default ? wrapMode : m_Owner.wrapMode; } }
		internal bool Playing
		{
			get
			{
				if (m_Start < 0) return false;
				WrapMode m = Mode;
				return m == WrapMode.Loop || m == WrapMode.PingPong || m == WrapMode.ClampForever || time < length;
			}
		}
	}

	// Clips play on the game clock; a state counts as playing until its clip's length has passed.
	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> m_States = new List<AnimationState>();
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;

		public AnimationState this[string name] { get { return m_States.Find(s => s.name == name); } }
		public IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }
		public void AddClip(AnimationClip clip, string newName)
		{
			RemoveClip(newName);
			m_States.Add(new AnimationState { clip = clip, name = newName, m_Owner = this, wrapMode = clip != null ? clip.wrapMode : WrapMode.Default });
		}
		public void RemoveClip(string name) { m_States.RemoveAll(s => s.name == name); }
		public AnimationClip GetClip(string name) { AnimationState s = this[name]; return s != null ? s.clip : null; }

		public bool isPlaying { get { return m_States.Exists(s => s.Playing); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.Playing; }
		public bool Play() { return clip != null && Play(StateFor(clip).name); }
		public bool Play(string name)
		{
			AnimationState s = this[name];
			if (s == null) return false;
			foreach (AnimationState o in m_States) if (o != s && o.layer == s.layer) o.m_Start = -1f;
			s.m_Start = Time.time;
			s.weight = 1f;
			return true;
		}
		/// <summary>
		/// No fade here: the state switches at once as with Play, while Unity fades it in and the
		/// others out over the fade length.
		/// </summary>
		public void CrossFade(string name) { Play(name); }
		public void CrossFade(string name, float fadeLength) { Play(name); }
		public void Stop() { foreach (AnimationState s in m_States) s.m_Start = -1f; }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) s.m_Start = -1f; }
		AnimationState StateFor(AnimationClip c)
		{
			AnimationState s = m_States.Find(x => x.clip == c);
			if (s == null) { AddClip(c, c.name); s = this[c.name]; }
			return s;
		}
	}

	// The game only switches it on and off.
	public class Animator : Behaviour { }
}
