using UnityEngine;
using System;

/// <summary>
/// Collision model for Polygoon
/// </summary>
public class PolygoonCollision : TrackObjectCollision
{
	#region Collision Broadcasting

	//----------------------------------------------
	// delegates and events
	//----------------------------------------------
	public delegate void PolygoonCollisionEvent(PolygoonCollision lSender);
	public PolygoonCollisionEvent OnPolygoonCollisionEnter;
	public PolygoonCollisionEvent OnPolygoonTriggerEnter;
	public PolygoonCollisionEvent OnPolygoonTriggerExit;

	#endregion

	[SerializeField]
	private GameObject m_RunningCollision;

	[SerializeField]
	private GameObject m_SlidingCollision;
	
	/// <summary>
	/// Hooks up broadcasters on inactive children too, since either collider set may be switched
	/// off when this runs.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		// subscribe each collision broadcaster to local messages
		CollisionEventBroadcaster[] lBroadcasters = GetComponentsInChildren<CollisionEventBroadcaster>(true);
		for(int i = 0; i < lBroadcasters.Length; ++i)
		{
			lBroadcasters[i].CollisionEnter += OnCollisionEnter;
			lBroadcasters[i].TriggerEnter += OnTriggerEnter;
			lBroadcasters[i].TriggerExit += OnTriggerExit;
		}
	

	}



	//----------------------------------------------
	// NEXT - resend all the local collision messages
	// messages
	// pass out collision events as events from this class for an external class to listen for
	//----------------------------------------------
	public void OnCollisionEnter(Collision pCollision)
	{
		if (OnPolygoonCollisionEnter != null)
		{
			OnPolygoonCollisionEnter(this);
		}
	}
	public void OnTriggerEnter(Collider pOtherCollider)
	{
		if (OnPolygoonTriggerEnter != null)
		{
			OnPolygoonTriggerEnter(this);
		}
	}
	public void OnTriggerExit(Collider pOtherCollider)
	{
		if (OnPolygoonTriggerExit != null)
		{
			OnPolygoonTriggerExit(this);
		}
	}


	public override void RunValidation()
	{
		base.RunValidation();

		ValidateHasCollision();

		ValidateCollisionSetup();
	}

	/// <summary>
	/// Needs at least one collider and both the running and sliding objects, because
	/// SetActiveCollision toggles them.
	/// </summary>
	public void ValidateHasCollision()
	{
		//make sure we have at least 1 collider somewhere in this object
		if(GetComponent<Collider>() == null && GetComponentsInChildren<Collider>(true).Length == 0)
		{
			throw new Exception("No Colliders FootballerCollision " + TrackSystemHelper.TryGetPrefabPath(gameObject));
		}
		//make sure we have the gameobjects reference set for on-off state
		if(m_RunningCollision == null || m_SlidingCollision == null )
		{
			throw new Exception("No running / sliding colliders FootballerCollision " + TrackSystemHelper.TryGetPrefabPath(gameObject));
		}
	}

	/// <summary>
	/// Also runs ValidateHasCollision, so calling it on its own still checks the basics.
	/// </summary>
	public void ValidateCollisionSetup()
	{
		ValidateHasCollision();
		//	make sure we have at least 1 collision broadcaster somewhere on a child collider or this object to pass the collision
		// messages back to the main thread
		if(GetComponent<Collider>() == null && GetComponentsInChildren<CollisionEventBroadcaster>(true).Length == 0)
		{
			throw new Exception("No CollisionEventBroadcaster's on child colliders to pass collision message to FootballerCollision " + TrackSystemHelper.TryGetPrefabPath(gameObject));		
		}
	}

	// Activates the collision objects
	public void SetActiveCollision(bool lIsRunning)
	{
		m_RunningCollision.SetActive(lIsRunning);
		m_SlidingCollision.SetActive(!lIsRunning);
	}
}
