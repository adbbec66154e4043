using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays one-shot and looping sounds on a pool of audio sources kept on this object; a source is
/// reused once its sound has finished.
/// </summary>
public class AudioPoolManager : SingletonMonoBehaviour<AudioPoolManager>
{
	private List<AudioSource> m_Sources = new List<AudioSource>();

	/// <summary>
	/// Plays the clip on pSource, or on a free pooled source when none is given, and returns the
	/// source playing it.
	/// </summary>
	public AudioSource PlayClip(AudioClip pClip, float pVolume = 1f, float pPitch = 1f, bool pLoop = false, AudioSource pSource = null)
	{
		AudioSource lSource = pSource != null ? pSource : GetFreeSource();
		lSource.clip = pClip;
		lSource.volume = pVolume;
		lSource.pitch = pPitch;
		lSource.loop = pLoop;
		lSource.Play();
		return lSource;
	}

	private AudioSource GetFreeSource()
	{
		for (int i = 0; i < m_Sources.Count; i++)
		{
			if (!m_Sources[i].isPlaying)
			{
				return m_Sources[i];
			}
		}
		AudioSource lSource = gameObject.AddComponent<AudioSource>();
		m_Sources.Add(lSource);
		return lSource;
	}
}
