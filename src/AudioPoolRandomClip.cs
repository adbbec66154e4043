using System;
using UnityEngine;

/// <summary>
/// Sounds set up in the inspector of which one, chosen at random, is played each time, e.g.
/// footsteps.
/// </summary>
[Serializable]
public class AudioPoolRandomClip
{
	public AudioClip[] m_Clips = new AudioClip[0];
	public float m_Volume = 1f;

	/// <summary>
	/// Returns null when there are no clips to choose from.
	/// </summary>
	public AudioSource PlayClip(AudioSource pSource = null)
	{
		if (m_Clips.Length == 0)
		{
			return null;
		}
		return AudioPoolManager.Instance.PlayClip(m_Clips[UnityEngine.Random.Range(0, m_Clips.Length)], m_Volume, 1f, false, pSource);
	}
}
