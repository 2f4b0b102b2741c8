/*
 * Wraps one shared AudioSource for game sound effects, with clips looked up by name.
 * SetSoundEffectAudioSource must be called first. PlaySoundEffect plays clips as temporary sources
 * at a stored volume, while Play, PlayDelayed and PlayOneShot use the shared source itself.
 */
using UnityEngine;
using System.Xml.Serialization;

public static class SoundEffect
{
	/// <summary>
	/// SetSoundEffectMute and Stop use this without a null check, so they need it set first; the
	/// Play methods return silently while it is null.
	/// </summary>
	private static AudioSource m_AudioSource;
	
	/// <summary>
	/// Stays 0, so PlaySoundEffect is silent until SetSoundEffectVolum is called; the shared
	/// source's own volume is not touched.
	/// </summary>
	private static float m_EffectSoundVolum;
	
	public static void SetSoundEffectAudioSource(AudioSource theAudioSource)
	{
		m_AudioSource = theAudioSource;
		m_AudioSource.minDistance = 2f;
	}
	
	public static void SetSoundEffectMute(bool mute)
	{
		m_AudioSource.mute = mute;
	}
	
	public static void SetSoundEffectVolum(float Volum)
	{
		m_EffectSoundVolum = Volum;
	}
	
	public static float GetSoundEffectVolum()
	{
		return m_EffectSoundVolum;
	}
	
	public static AudioSource GetAudioSource()
	{
		return m_AudioSource;	
	}
	
	public static void PrepareSoundEffect(string SoundName)
	{
		AudioClip clip = SoundClipGenerator.GetClip(SoundName);
	}
	
	public static void Stop()
	{
		m_AudioSource.Stop();
	}
	
	
	public static void PlaySoundEffect(string SoundName)
	{
	
		if ( m_AudioSource == null )
			return;
		AudioClip clip = SoundClipGenerator.GetClip(SoundName);
		
		if ( clip == null )
			return;
		
		// PlayClipAtPoint makes its own temporary source, so mute on the shared source is
		// checked here, while the shared volume is passed on.
		if ( !m_AudioSource.mute )
			AudioSource.PlayClipAtPoint(clip,Vector3.zero,m_EffectSoundVolum);
	}
	public static void PlaySoundEffect(string SoundName , Vector3 Pos )
	{
		if ( m_AudioSource == null )
			return;
		AudioClip clip = SoundClipGenerator.GetClip(SoundName);
		
		if ( clip == null )
			return;
			
		if ( !m_AudioSource.mute )
			AudioSource.PlayClipAtPoint(clip,Pos,m_EffectSoundVolum);
	}
	
	public static void Play(string SoundName)
	{
		if ( m_AudioSource == null )
			return;
		
		AudioClip clip = SoundClipGenerator.GetClip(SoundName);
		
		if ( clip == null )
			return;
			
		m_AudioSource.clip = clip;
		// Play restarts the shared source with this clip, cutting off any earlier Play or
		// PlayDelayed sound.
		m_AudioSource.Play();
	}
	
	public static void PlayDelayed(string SoundName , float delay)
	{
		if ( m_AudioSource == null )
			return;
		
		AudioClip clip = SoundClipGenerator.GetClip(SoundName);
		if ( clip == null )
			return;
		m_AudioSource.clip = clip;
		m_AudioSource.PlayDelayed(delay);
	}
	
	public static void PlayOneShot(string SoundName)
	{
		if ( m_AudioSource == null )
			return;
		AudioClip clip = SoundClipGenerator.GetClip(SoundName);
		if ( clip == null )
		{
			Debug.LogWarning("音效資源不存在: "+SoundName);
			return;
		}
		// PlayOneShot layers clips on the shared source without changing its clip, so they overlap
		// and follow its mute and volume.
		m_AudioSource.PlayOneShot(clip);
	}
}
