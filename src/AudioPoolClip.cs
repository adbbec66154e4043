using System;
using UnityEngine;

/// <summary>
/// A sound set up in the inspector and played through the AudioPoolManager.
/// </summary>
[Serializable]
public class AudioPoolClip
{
	public AudioClip m_Clip;
	public float m_Volume = 1f;
	public bool m_Loop;
	/// <summary>
	/// When to play, as a fraction of the animation or clip it goes with (0.5 = halfway).
	/// </summary>
	public float m_delay;

	public AudioSource PlayClip(AudioSource pSource = null)
	{
		return AudioPoolManager.Instance.PlayClip(m_Clip, m_Volume, 1f, m_Loop, pSource);
	}

	/// <summary>
	/// Plays after pDelay seconds.
	/// </summary>
	public AudioSource PlayClipTimed(float pDelay)
	{
		AudioSource lSource = PlayClip();
		lSource.PlayDelayed(pDelay);
		return lSource;
	}
}
