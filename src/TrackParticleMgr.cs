using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Pools particle effects by name so effects are reused instead of instantiated during play.
/// </summary>
public class TrackParticleMgr : SingletonMonoBehaviour<TrackParticleMgr>, ValidationUtility.IValidatable
{
	[Serializable]
	public class PfxData
	{
		public string name;
		public ParticleSystem system;
		/// <summary>
		/// Number of clones built in Awake; zero leaves the pool empty and TakeFromPool then
		/// returns null.
		/// </summary>
		public int poolInstances;
	}

	[Serializable]
	public class PfxPool // Pool instance
	{
		public string name;
		public Vector3 offsetRotation;
		[HideInInspector]
		public List<ParticleSystem> pool;
	}


	[SerializeField]
	private List<PfxData> pfxListData = new List<PfxData>();

	/// <summary>
	/// Keyed by PfxData.name, so duplicate names make Awake throw when adding to the dictionary.
	/// </summary>
	private Dictionary<string, PfxPool> pfxDict;
	/// <summary>
	/// Every instance handed out and not yet returned, oldest first; TakeFromPool recycles the
	/// oldest one of the requested pool when that pool is exhausted.
	/// </summary>
	private List<ParticleSystem> pfxActive;
	private Transform _poolGroup;
	private Transform poolGroup									// Particle system pool is container under this transform.
	{
		get
		{
			if (_poolGroup == null)
			{
				// Created lazily so pooled clones and returned effects always have a parent, even
				// if it was destroyed.
				_poolGroup = new GameObject("HugoParticleMgr Pool").transform;
			}
			return _poolGroup;
		}
	}

	// Client needs to have access to particle names, so it can debug render them in inspector
	public List<string> GetParticleNames()
	{
		List<string> lRetList = new List<string>();
		for (int i = 0; i < pfxListData.Count; i++)
		{
			lRetList.Add(pfxListData[i].name);
		}
		return lRetList;
	}

	public override void Awake()
	{
		base.Awake();

		pfxDict		= new Dictionary<string, PfxPool>();
		pfxActive	= new List<ParticleSystem>();

		// Build clone pools for particle effects
		for (int i = 0; i < pfxListData.Count; i++)
		{
			// Add pool entry
			PfxData		pfxData = pfxListData[i];

			PfxPool	pool		= new PfxPool();
			pool.name			= pfxData.name;

			pool.pool			= new List<ParticleSystem>();

			// Store container local rotation as we'll override that during a PlayAtPoint(...)
			pool.offsetRotation = pfxData.system.transform.localRotation.eulerAngles;

			// Create pool instances
			for (int j = 0; j < pfxData.poolInstances; j++)
			{
				// Requires pfxData.system to be set; RunValidation reports a null system before
				// play.
				GameObject			particleGameObj		= (GameObject)Instantiate(pfxData.system.gameObject);
				particleGameObj.name						= pool.name;
				particleGameObj.transform.parent			= poolGroup;

				ParticleSystem		pSystem					= particleGameObj.GetComponent<ParticleSystem>();
				pool.pool.Add(pSystem);

				// Clones start stopped and inactive so nothing shows until PlayParticles.
				pSystem.Stop(true);
				pSystem.gameObject.SetActive(false);
			}

			pfxDict.Add(pfxData.name, pool);
		}
	}

	public void StopAllParticles()
	{
		// Iterates backwards because ReturnToPool removes the entry from pfxActive.
		int i = pfxActive.Count;
		while (--i >= 0)
		{
			ReturnToPool(pfxActive[i], true);
		}
	}

	// Play particle at world point
	public bool PlayAtPoint(string name, Vector3 position, Quaternion rotation)
	{
		PfxPool pool;
		ParticleSystem pSystem = TakeFromPool(name, out pool);

		if (!pSystem)
		{
			return false;
		}

		Transform		pTransform			= pSystem.transform;
		pTransform.position					= position;
		// Applies the prefab's authored local rotation on top of the requested one, e.g. a 90
		// degree X offset stays tilted whatever rotation is passed.
		pTransform.rotation					= rotation * Quaternion.Euler(pool.offsetRotation);

		PlayParticles(pSystem);
		return true;
	}

	public bool PlayOnTransform(string name, Transform target, Vector3 worldPosition, Quaternion worldRotation)
	{
		PfxPool pool;
		ParticleSystem pSystem = TakeFromPool(name, out pool);

		if (!pSystem)
		{
			return false;
		}

		Transform pTransform = pSystem.transform;
		// Parented to the target so the effect follows it; ReturnToPool re-parents it to the pool
		// group.
		pTransform.parent = target;
		pTransform.position = worldPosition;
		pTransform.rotation = worldRotation * Quaternion.Euler(pool.offsetRotation);

		PlayParticles(pSystem);
		return true;
	}

	private void PlayParticles(ParticleSystem pParticles)
	{
		// Stop before Play so a recycled instance restarts from the beginning instead of
		// continuing its previous run.
		pParticles.Stop(true);
		pParticles.gameObject.SetActive(true);
		pParticles.Play(true);
	}

	// Get particle from pool
	public ParticleSystem TakeFromPool(string name, out PfxPool poolEntry)
	{
		// Unknown names return null and leave poolEntry null; callers check the returned system
		// before using the pool.
		if (pfxDict.TryGetValue(name, out poolEntry))
		{
			// Find next available pool instance
			ParticleSystem lNextAvailableParticle = null;
			for (int i = 0; i < poolEntry.pool.Count; i++)
			{
				if (!poolEntry.pool[i].isPlaying)
				{
					lNextAvailableParticle = poolEntry.pool[i];
					break;
				}
			}

			// If we haven't found any available pool instance. We need to take something from currently active list.
			if (lNextAvailableParticle == null)
			{
				// Return first in list if already playing.
				if (poolEntry.pool.Count > 0)
				{
					// Takes the oldest active effect that belongs to the requested pool.
					lNextAvailableParticle = poolEntry.pool[0];
					for (int i = 0; i < pfxActive.Count; i++)
					{
						if (poolEntry.pool.Contains(pfxActive[i]))
						{
							lNextAvailableParticle = pfxActive[i];
							break;
						}
					}
					// Returning it first removes it from pfxActive so the Add below does not leave
					// a duplicate entry.
					ReturnToPool(lNextAvailableParticle);
				}
				else
				{
					return null;
				}
			}

			pfxActive.Add(lNextAvailableParticle);
			return lNextAvailableParticle;
		}

		return null;
	}

	// Move cloned particle to particle pool
	private void ReturnToPool(ParticleSystem pSystem, bool pStop = true)
	{
		// Update passes false because a finished system has already stopped.
		if (pStop)
		{
			pSystem.Stop(true);
		}
		pSystem.gameObject.SetActive(false);

		Transform			pTransform		= pSystem.transform;
		pTransform.position					= Vector3.zero;
		pTransform.rotation					= Quaternion.identity;
		pTransform.parent					= poolGroup;

		// Any other cleanup of this instance must happen before it leaves the active list, because
		// Update only scans pfxActive.
		pfxActive.Remove(pSystem);
	}

	void Update()
	{
		// Backwards because ReturnToPool removes entries while iterating.
		int i = pfxActive.Count;
		while (--i >= 0)
		{
			ParticleSystem system = pfxActive[i];

			// Destroyed with the object it was parented to; drop it and rebuild the lost clones.
			if (system == null)
			{
				pfxActive.RemoveAt(i);
				RestoreDestroyedInstances();
				continue;
			}

			// Once the particle system has finished, return it to the pool
			if (system.gameObject.activeSelf && !system.IsAlive(true))
			{
				ReturnToPool(system, false);
			}
		}
	}

	private void RestoreDestroyedInstances()
	{
		for (int i = 0; i < pfxListData.Count; i++)
		{
			PfxPool pool = pfxDict[pfxListData[i].name];
			int lLost = pool.pool.RemoveAll(p => p == null);
			for (int j = 0; j < lLost; j++)
			{
				GameObject particleGameObj = (GameObject)Instantiate(pfxListData[i].system.gameObject);
				particleGameObj.name = pool.name;
				particleGameObj.transform.parent = poolGroup;
				ParticleSystem pSystem = particleGameObj.GetComponent<ParticleSystem>();
				pSystem.Stop(true);
				pSystem.gameObject.SetActive(false);
				pool.pool.Add(pSystem);
			}
		}
	}

	public static void DrawGizmoParticlePlaceholder(string label, Transform placeholderTransform, bool isSelected)
	{
		if (placeholderTransform == null)
		{
			return;
		}
	}

	/// <summary>
	/// Throws on the first invalid entry, so only one problem is reported per run.
	/// </summary>
	public void RunValidation()
	{
		for (int i = 0; i < pfxListData.Count; i++)
		{
			PfxData		pfxData	= pfxListData[i];
			if (pfxData.system == null)
			{
				throw new ValidationException("Empty particle system for entry:" + pfxData.name, this.gameObject);
			}
			else if (pfxData.system.playOnAwake == true)
			{
				throw new ValidationException("Particle system: " + pfxData.name + " should not be set to play on awake as it will show on startup.", pfxData.system.gameObject);
			}
			else if (pfxData.system.GetComponentsInChildren<CFX_AutoDestructShuriken>(true).Length > 0)
			{
				// An auto-destruct component would destroy the pooled clone after one play,
				// leaving a destroyed entry in the pool.
				throw new ValidationException("Particle system: " + pfxData.name + " should have auto destruct shuriken component removed, so it can be reused", pfxData.system.gameObject);
			}
		}
	}
}
