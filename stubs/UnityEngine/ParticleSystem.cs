// Stand-in for the engine's ParticleSystem: knows whether it plays; no particles are made.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		bool m_Playing;

		public bool isPlaying
		{
			get { return m_Playing; }
		}

		public void Play()
		{
			m_Playing = true;
		}

		public void Stop()
		{
			m_Playing = false;
		}

		public void Simulate(float pTime)
		{
		}

		/// <summary>Whether it still plays (the stand-in has no particles that outlive Stop).</summary>
		public bool IsAlive()
		{
			return m_Playing;
		}
	}
}
