// Stand-in for the engine's audio types: clips and sources hold what the game sets and know whether
// they play (a clip of length 0 never ends on its own); nothing is heard.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class AudioSource : Behaviour
	{
		bool m_Playing;
		double m_StartTime;

		public AudioClip clip { get; set; }

		public float volume { get; set; } = 1f;

		public float pitch { get; set; } = 1f;

		public bool loop { get; set; }

		public bool ignoreListenerVolume { get; set; }

		public bool isPlaying
		{
			get
			{
				if (!m_Playing)
				{
					return false;
				}
				float lLength = (object)clip == null ? 0f : clip.length;
				return loop || lLength <= 0f || Time.realtimeSinceStartup < m_StartTime + lLength;
			}
		}

		public void Play()
		{
			m_Playing = true;
			m_StartTime = Time.realtimeSinceStartup;
		}

		public void PlayDelayed(float pDelay)
		{
			m_Playing = true;
			m_StartTime = Time.realtimeSinceStartup + pDelay;
		}

		public void PlayScheduled(double pTime)
		{
			m_Playing = true;
			m_StartTime = pTime;
		}

		public void PlayOneShot(AudioClip pClip)
		{
		}

		public void Pause()
		{
			m_Playing = false;
		}

		public void Stop()
		{
			m_Playing = false;
		}
	}

	public static class AudioListener
	{
		public static float volume { get; set; } = 1f;
	}

	public static class AudioSettings
	{
		/// <summary>The audio clock: the loop's real time.</summary>
		public static double dspTime
		{
			get { return Time.s_Realtime; }
		}
	}
}
