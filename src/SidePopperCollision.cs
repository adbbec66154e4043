/*
 * Collision for a side popper that draws a line gizmo of the set length along forward, blue when
 * selected and grey otherwise.
 */
using UnityEngine;

public class SidePopperCollision : TrackObjectCollision
{
	public float length;
	
	protected override void Awake()
	{
		base.Awake();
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

		// Starting half the length back centres the line on the position; with length 4 it runs
		// from 2 units behind to 2 units ahead.
		Vector3 lPosition = transform.position - Vector3.forward*length*0.5f;
		
		Gizmos.DrawRay(lPosition, Vector3.forward * length);

		
		Gizmos.matrix = Matrix4x4.identity;
	}
}
