// Stand-in for 2D Toolkit (tk2d): sprite animation (library, clips, frames, animator). Runs on the Unity stand-in's clock.
using System;
using UnityEngine;

public class tk2dSpriteAnimationFrame
{
	public tk2dSpriteCollectionData spriteCollection;
	public int spriteId;
	public bool triggerEvent;
	public string eventInfo = "";
}

public class tk2dSpriteAnimationClip
{
	public enum WrapMode { Loop, LoopSection, Once, PingPong, RandomFrame, RandomLoop, Single }

	public string name = "";
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
	public float fps = 30;
	public WrapMode wrapMode = WrapMode.Loop;

	public tk2dSpriteAnimationFrame GetFrame(int frame) { return frames[frame]; }
}

public class tk2dSpriteAnimation : MonoBehaviour
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

	public tk2dSpriteAnimationClip GetClipByName(string name)
	{
		foreach (tk2dSpriteAnimationClip clip in clips)
			if (clip != null && clip.name == name) return clip;
		return null;
	}
}

// Play starts a clip; Update advances it by Time.deltaTime at the clip's fps, raises AnimationEventTriggered for
// frames marked triggerEvent, and raises AnimationCompleted when a "Once" clip has run through its frames
// (a clip with no frames on the next Update). Looping clips never complete.
public class tk2dSpriteAnimator : MonoBehaviour
{
	tk2dSpriteAnimation library;
	public int defaultClipId;

	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> AnimationEventTriggered;

	// Play state is not copied by Instantiate.
	[NonSerialized] tk2dSpriteAnimationClip m_Clip;
	[NonSerialized] bool m_Playing;
	[NonSerialized] bool m_Paused;
	[NonSerialized] float m_ClipTime;
	[NonSerialized] int m_Step = -1;
	[NonSerialized] int m_Plays;

	public tk2dSpriteAnimation Library { get { return library; } set { library = value; } }
	public tk2dSpriteAnimationClip CurrentClip { get { return m_Clip; } }
	public bool Playing { get { return m_Playing; } }
	public tk2dBaseSprite Sprite { get { return GetComponent<tk2dBaseSprite>(); } }

	public tk2dSpriteAnimationClip DefaultClip
	{
		get { return library != null && defaultClipId >= 0 && defaultClipId < library.clips.Length ? library.clips[defaultClipId] : null; }
	}

	public tk2dSpriteAnimationClip GetClipByName(string name)
	{
		return library != null ? library.GetClipByName(name) : null;
	}

	// The current clip, or the default one when none has been played.
	public void Play() { Play(m_Clip ?? DefaultClip); }

	// A name the library lacks (no art here) plays a blank "Once" clip of that name.
	public void Play(string name)
	{
		tk2dSpriteAnimationClip clip = GetClipByName(name);
		if (clip == null) clip = new tk2dSpriteAnimationClip { name = name, wrapMode = tk2dSpriteAnimationClip.WrapMode.Once };
		Play(clip);
	}

	// Starts the clip from its first frame, also when it is the one already playing.
	public void Play(tk2dSpriteAnimationClip clip)
	{
		if (clip == null) return;
		m_Clip = clip;
		m_Playing = true;
		m_Paused = false;
		m_ClipTime = 0;
		m_Step = -1;
		m_Plays++;
	}

	public void Stop() { m_Playing = false; }
	public void Pause() { m_Paused = true; }
	public void Resume() { m_Paused = false; }

	public void SetFrame(int frame)
	{
		if (m_Clip == null || m_Clip.frames.Length == 0) return;
		frame = Mathf.Clamp(frame, 0, m_Clip.frames.Length - 1);
		m_ClipTime = m_Clip.fps > 0 ? frame / m_Clip.fps : 0;
		m_Step = frame;
		ShowFrame(frame);
	}

	void Update()
	{
		tk2dSpriteAnimationClip clip = m_Clip;
		int plays = m_Plays;
		if (!m_Playing || m_Paused || clip == null) return;
		int count = clip.frames.Length;
		bool once = clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once;
		if (count == 0)
		{
			if (once) Complete();
			return;
		}
		m_ClipTime += Time.deltaTime;
		// Frames counted from the start without wrapping; each one passed since the last Update is shown once.
		// An event handler that stops, pauses or plays a clip (again) ends the walk.
		int target = clip.fps > 0 ? (int)(m_ClipTime * clip.fps) : 0;
		int last = once ? Mathf.Min(target, count - 1) : target;
		int first = Mathf.Max(m_Step + 1, last - count + 1);
		for (int step = first; step <= last && Running(plays); step++)
		{
			m_Step = step;
			ShowFrame(step % count);
		}
		if (once && target >= count && Running(plays)) Complete();
	}

	bool Running(int plays)
	{
		return m_Playing && !m_Paused && m_Plays == plays;
	}

	void ShowFrame(int frame)
	{
		tk2dSpriteAnimationFrame f = m_Clip.frames[frame];
		if (f == null) return;
		if (f.spriteCollection != null)
		{
			tk2dBaseSprite sprite = Sprite;
			if (sprite != null) sprite.SetSprite(f.spriteCollection, f.spriteId);
		}
		if (f.triggerEvent && AnimationEventTriggered != null) AnimationEventTriggered(this, m_Clip, frame);
	}

	void Complete()
	{
		m_Playing = false;
		if (AnimationCompleted != null) AnimationCompleted(this, m_Clip);
	}
}
