/*
 * Reports trigger enter and exit as events that carry a serialized index instead of the other
 * collider, so one listener can tell several trigger zones apart.
 */
using System;
using UnityEngine;

public class CollisionEventBroadcasterIndex : MonoBehaviour
{
	public event Action<int> TriggerEnter;
	public event Action<int> TriggerExit;

	[SerializeField]
	private int p_index;

	public void OnTriggerEnter(Collider pOtherCollider)
	{
		if (TriggerEnter != null){
			TriggerEnter(p_index);
		}
	}
	
	public void OnTriggerExit(Collider pOtherCollider)
	{
		if (TriggerExit != null){
			TriggerExit(p_index);
		}
	}
}
