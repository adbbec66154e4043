/*
 * Carriage model with transforms for its mesh root and two trucks. Its gizmos add the linked
 * collision component's shape, drawn in this model's space, plus markers at each truck and the
 * mesh root; GetPickupPosFromOffset turns a collision pickup offset into a world position through
 * carriageMeshes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TrainCarriageModel : TrackObjectModel
{
	public Transform carriageMeshes;
	public Transform frontTruck;
	public Transform backTruck;
	public float truckSpacing;
		
	protected override void Awake()
	{
		base.Awake();
	}

	public virtual void OnPlacedInTrack(int carriageIndex)
	{
	}
		
	public virtual void OnViewUpdate()
	{
        
	}

	private void UpdateForSetup()
	{
		if(frontTruck)
		{
			// Trucks sit half of truckSpacing either side of the origin along local forward;
			// spacing 10 puts the front at z = -5 and the back at z = 5.
			frontTruck.transform.position = transform.TransformPoint(Vector3.forward * truckSpacing * -0.5f);
            frontTruck.transform.localRotation = Quaternion.identity;
		}

		if(backTruck)
		{
			backTruck.transform.position = transform.TransformPoint(Vector3.forward * truckSpacing * 0.5f);
            backTruck.transform.localRotation = Quaternion.identity;
        }

        if (carriageMeshes)
        {
            carriageMeshes.transform.localPosition = Vector3.zero;
            carriageMeshes.transform.localRotation = Quaternion.identity;
        }
    }

    protected override void OnDrawGizmos()
    {
        base.OnDrawGizmos();
    }

    protected override void OnDrawGizmosSelected()
    {
        base.OnDrawGizmosSelected();
    }

    public override void DrawGizmos(bool pSelected)
	{
		base.DrawGizmos(pSelected);
		TrainCarriageCollision trainCarriageCollision = null;
		if (visualiseCollisionObj != null)
		{
			trainCarriageCollision = visualiseCollisionObj.GetComponent<TrainCarriageCollision>();
			if (trainCarriageCollision)
			{
				trainCarriageCollision.DrawGizmosForModel(this, pSelected);
			}
		}

		// The collision drawing left the model's matrix set, and the spheres use world positions,
		// so the matrix goes back to identity.
		Gizmos.matrix = Matrix4x4.identity;
		if (frontTruck)
		{
			Gizmos.DrawWireSphere(frontTruck.transform.position, 0.25f);
		}

		if (backTruck)
		{
			Gizmos.DrawWireSphere(backTruck.transform.position, 0.25f);
		}

		if (carriageMeshes)
		{
			Gizmos.DrawWireSphere(carriageMeshes.transform.position, 0.25f);
		}
	}

	public Vector3 GetPickupPosFromOffset(TrainCarriageCollision pCollision, Vector3 pOffset)
	{
		// Requires carriageMeshes to be assigned.
		return carriageMeshes.TransformPoint(pCollision.carriagePickupOffset + pOffset);
	}
}
