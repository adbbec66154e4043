/*
 * Re-raises Unity's collision and trigger enter and exit messages as C# events, so other
 * components can listen to a child collider. Each handler does nothing when no listener is
 * subscribed.
 */
using System;
using UnityEngine;

public class CollisionEventBroadcaster : MonoBehaviour
{
	public event Action<Collision> CollisionEnter;
	public event Action<Collider> TriggerEnter;
	public event Action<Collider> TriggerExit;

	public void OnCollisionEnter(Collision pCollision)
	{
		if (CollisionEnter != null)
			CollisionEnter(pCollision);
	}

	public void OnTriggerEnter(Collider pCollision)
	{
		if (TriggerEnter != null)
			TriggerEnter(pCollision);
	}
	
	public void OnTriggerExit(Collider pOtherCollider)
	{
		if (TriggerExit != null)
			TriggerExit(pOtherCollider);
	}

}
