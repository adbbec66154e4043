/*
 * Steps each child particle system, found once in Awake, by unscaled frame time times speed, so
 * effects still play while the time scale is zero.
 */
using UnityEngine;

public class UnscaledTimeParticles : MonoBehaviour
{
	ParticleSystem[] systems;

	public float speed = 1f;

	void Awake()
	{
		systems = GetComponentsInChildren<ParticleSystem>(true);
	}

	void Update()
	{
		for(int i=0; i<systems.Length; i++)
		{
			systems[i].Simulate(Time.unscaledDeltaTime * speed, false, false);
		}
	}
}
