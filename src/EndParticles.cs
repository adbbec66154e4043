/*
 * Stops the attached particle system once its renderer is no longer seen by any camera; without a
 * ParticleSystem component nothing happens.
 */
using UnityEngine;

public class EndParticles : MonoBehaviour
{
  private ParticleSystem m_ParticleSystem = null;
	void Awake () {
    m_ParticleSystem = GetComponent<ParticleSystem>();
	}

  void OnBecameInvisible()
  {
    if (m_ParticleSystem != null)
    {
      m_ParticleSystem.Stop();
    }
  }
}
