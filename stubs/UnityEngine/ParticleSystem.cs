// Stand-in for the engine's ParticleSystem: holds its settings, whether it plays and the particles
// handed to it; it emits none of its own.
namespace UnityEngine
{
	public enum ParticleSystemSimulationSpace
	{
		Local = 0,
		World = 1
	}

	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position;
		}

		bool m_Playing;
		Particle[] m_Particles = new Particle[0];

		public bool playOnAwake { get; set; } = true;

		public float startSize { get; set; } = 1f;

		public ParticleSystemSimulationSpace simulationSpace { get; set; }

		public bool isPlaying
		{
			get { return m_Playing; }
		}

		public void Play(bool withChildren = true)
		{
			m_Playing = true;
			if (withChildren)
			{
				ForChildren(c => c.Play(false));
			}
		}

		public void Stop(bool withChildren = true)
		{
			m_Playing = false;
			if (withChildren)
			{
				ForChildren(c => c.Stop(false));
			}
		}

		public void Simulate(float pTime, bool pWithChildren = true, bool pRestart = true)
		{
		}

		/// <summary>Whether it (or, with withChildren, a child system) still plays; the parameters bear the engine's names, which callers name.</summary>
		public bool IsAlive(bool withChildren = true)
		{
			if (m_Playing)
			{
				return true;
			}
			bool lAlive = false;
			if (withChildren)
			{
				ForChildren(c => lAlive |= c.IsAlive(false));
			}
			return lAlive;
		}

		void ForChildren(System.Action<ParticleSystem> pAction)
		{
			foreach (ParticleSystem lSystem in GetComponentsInChildren<ParticleSystem>(true))
			{
				if ((object)lSystem != this)
				{
					pAction(lSystem);
				}
			}
		}

		public int GetParticles(Particle[] pParticles)
		{
			int lCount = Mathf.Min(pParticles.Length, m_Particles.Length);
			System.Array.Copy(m_Particles, pParticles, lCount);
			return lCount;
		}

		public void SetParticles(Particle[] pParticles, int pSize)
		{
			m_Particles = new Particle[pSize];
			System.Array.Copy(pParticles, m_Particles, pSize);
		}
	}
}
