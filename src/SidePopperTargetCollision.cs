/*
 * Collision for a side popper target. Awake subscribes to the trigger events of every
 * CollisionEventBroadcaster beneath it, inactive ones included, and re-raises them as delegates
 * that pass this object. Enter is forwarded only while the state flag is off; exit is always
 * forwarded.
 */
using UnityEngine;

public class SidePopperTargetCollision : TrackObjectCollision
{
	//----------------------------------------------
	// delegates and events
	//----------------------------------------------
	public delegate void SwitchCollision(SidePopperTargetCollision lSender);
	public SwitchCollision OnBallSwitchTriggerEnter;
	public SwitchCollision OnBallSwitchTriggerExit;

	public float length;

	/// <summary>
	/// Starts false, so enter events are forwarded until SetCollisionState(false) sets it.
	/// </summary>
	private bool p_OnState;

	protected override void Awake()
	{
		base.Awake();
		
		// subscribe each collision broadcaster to local messages
		var lBroadcasters = GetComponentsInChildren<CollisionEventBroadcaster>(true);
		for(int i = 0; i < lBroadcasters.Length; ++i)
		{
			lBroadcasters[i].TriggerEnter += OnTriggerEnter;
			lBroadcasters[i].TriggerExit += OnTriggerExit;
		}
	}


	
	protected override void DrawGizmos(bool pSelected)
	{
		Gizmos.matrix = transform.localToWorldMatrix;
		if(pSelected)
		{
			Gizmos.color = new Color(0.1f, 0.1f, 1.0f);
		}
		else
		{
			Gizmos.color = Color.gray;
		}

		Vector3 lPosition = transform.position - Vector3.forward*length*0.5f;
		
		Gizmos.DrawRay(lPosition, Vector3.forward * length);

		
		Gizmos.matrix = Matrix4x4.identity;
	}

	/// <summary>
	/// The flag is the inverse of kill: passing true lets enter events through, and passing false
	/// blocks them.
	/// </summary>
	public void SetCollisionState(bool kill)
	{
		p_OnState = !kill;
	}


	public void OnTriggerEnter(Collider pOtherCollider)
	{
		if (p_OnState == false && OnBallSwitchTriggerEnter != null)
		{
			OnBallSwitchTriggerEnter(this);
		}
	}
	
	/// <summary>
	/// Unlike enter, exit ignores the state flag.
	/// </summary>
	public void OnTriggerExit(Collider pOtherCollider)
	{
		if (OnBallSwitchTriggerExit != null)
		{
			OnBallSwitchTriggerExit(this);
		}
	}
}
