using System;
using UnityEngine;

/// <summary>
/// Base class for Collisions.
/// Collisions must be setup to control how a Track objects interact with their environment
/// </summary>
public class TrackObjectCollision : MonoBehaviour, ValidationUtility.IValidatable
{
	/// <summary>
	/// Used as a prefix for naming grindable colliders. 
	/// Hugo looks for 'Grind:' then grabs whatever comes after as the Grind GroupID.
	/// </summary>
	public const string kGrindGroupPrefix = "Grind:";

	protected const int kDestructableCoins = 5;
	// This is the particle to play for the flashing effect that redirects to an effect anchor point.
	protected const string kDestructableParticles = "InvincibleHit";

	/// <summary>
	/// A ring of 5 small coins, shared by every destructible hit.
	/// </summary>
	private static readonly PickupSpawner.PickupSpawnerData destructablePickup = new PickupSpawner.PickupSpawnerData(
		PickupSpawner.PickupSpawnerData.ePickupShape.Ring, ePickups.CoinSmall,
		kDestructableCoins, 0);

	[HideInInspector]
	public Transform _transform;
	[HideInInspector]
	public GameObject _gameObject;
	/// <summary>
	/// Keep a list of the colliders out the objects as the default object naming conventions are screwy 
	/// </summary>
	[HideInInspector]
	public Collider[] colliders;
	[HideInInspector]
	public string[] defaultColliderNames;
	public string metricDeathName;

	public const string kPreserveColliderNamesToolTip = "This assumes the object won't be grindable as it stops the grind groups working on this object, so you won't build up your grind multiplier. But is useful for some special colliders";
	/// <summary>
	/// This assumes the object won't be grindable as it stops the grind groups working on this object, so you won't build up your grind multiplier.
	/// But is useful for some special colliders
	/// </summary>
	[Tooltip(kPreserveColliderNamesToolTip)]
	public bool preserveColliderNames = false;

	public bool destructable = true;


	/// <summary>
	/// Caches every collider, including inactive ones, with its name at the same index.
	/// SetGrindGroup depends on that matching order, so call it only after Awake has run.
	/// </summary>
	virtual protected void Awake()
	{
		_transform = transform;
		_gameObject = gameObject;

		colliders = _gameObject.GetComponentsInChildren<Collider>(true);
		var colliderCount = colliders.Length;
		defaultColliderNames = new string[colliderCount];
		for (var i = 0; i < colliders.Length; i++)
		{
			defaultColliderNames[i] = colliders[i].name;
		}
	}

	public virtual void RunValidation()
	{
		if(gameObject.GetComponentsInChildren<MeshCollider>(true).Length != 0)
		{
			throw new ValidationException("Did not expect mesh colliders on any objects in the project as they cost FPS and require an increase in mesh data size ", gameObject);
		}

	    // Every collision needs a death name, which is used for metrics when the player dies on
	    // it.
	    if (string.IsNullOrEmpty(metricDeathName))
	    {
	    	throw new ValidationException("Expected metricDeathName to be set", gameObject);
	    }
	}



	/// <summary>
	/// Places the reward 2 units above the player.
	/// </summary>
	public static void OnDestructableHit()
	{
		var lHitPosition = SingletonMonoBehaviour<PlayerController>.Instance.m_HugoTransform.position + (Vector3.up * 2f);
		OnDestructableHit(lHitPosition);
	}

	/// <summary>
	/// Plays the hit particles, spawns the coin ring and plays the invincible sound, all at one
	/// point.
	/// </summary>
	public static void OnDestructableHit(Vector3 lPosition)
	{
		SingletonMonoBehaviour<TrackParticleMgr>.Instance.PlayAtPoint(kDestructableParticles, lPosition, Quaternion.identity);
		SingletonMonoBehaviour<PickupSpawner>.Instance.CreatePickup(destructablePickup, lPosition);
		SingletonMonoBehaviour<PlayerController>.Instance.m_InvincibleAudios.PlayClip();
	}

	/// <summary>
	/// Resets the default collider names
	/// </summary>
	public void ResetColliderNames()
	{
		// Colliders with preserved names are never renamed here, which keeps them out of grind
		// grouping.
		if (!preserveColliderNames)
			SetGrindGroup(null);
	}
	
	/// <summary>
	/// Sets the collider names so that they are recognised by Hugo as part of a Grind
	/// 
	/// Groups Colliders together. We then look at collider names in hugo to join collider groups and if all groups are completed we consider that a
	/// 
	/// Set a grind group name to null to reset it and revert to default names
	/// </summary>
	public void SetGrindGroup(string pName)
	{
		// A null or empty name restores the names captured in Awake.
		if (!string.IsNullOrEmpty(pName))
		{
			var lGrindName = kGrindGroupPrefix + pName;
			for (int i = 0; i < colliders.Length; i++)
			{
				// Every collider in the object gets the same name, so all of them count as one
				// group.
				colliders[i].name = lGrindName;
			}
		}
		else
		{
			for (int i = 0; i < colliders.Length; i++)
			{
				colliders[i].name = defaultColliderNames[i];
			}
		}
	}


	/// <summary>
	/// Will return the grind group for this collider if it's been set
	/// </summary>
	/// <returns>The grind group.</returns>
	/// <param name="collider">Collider.</param>
	public static string FindGrindGroup(Collider collider)
	{
		string lGrindName = null;
		// Returns null for colliders without the prefix; "Grind:abc" gives "abc".
		if (collider.name.StartsWith(kGrindGroupPrefix))
		{
			lGrindName = collider.name.Substring(kGrindGroupPrefix.Length);
		}
		return lGrindName;
	}

	protected virtual void OnDrawGizmos()
	{
		DrawGizmos(false);
	}
	protected virtual void OnDrawGizmosSelected()
	{
		DrawGizmos(true);
	}
	
	protected virtual void DrawGizmos(bool pSelected)
	{
	}


}
