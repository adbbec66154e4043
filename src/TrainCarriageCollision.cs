/*
 * Collision settings for a train carriage: carriage length, pickup offset and length, and a
 * particle placement transform that RunValidation requires. Gizmos are drawn from either its own
 * transform or a TrainCarriageModel's, so the collision shape can be previewed on a model.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TrainCarriageCollision : TrackObjectCollision
{
	public float carriageLength;
	public Vector3 carriagePickupOffset;
	public float carriagePickupLength;
	public Transform placementParticles;
		
	protected override void Awake()
	{
		base.Awake();
	}

	public override void RunValidation()
	{
		base.RunValidation();

		if (placementParticles == null)
		{
			throw new ValidationException("Placement particles cannot be null", gameObject);
		}
	}		

	protected override void DrawGizmos(bool pSelected)
	{
		DrawGizmosForTransform(this.transform.localToWorldMatrix, pSelected);
	}

	public void DrawGizmosForModel(TrainCarriageModel pModel, bool pSelected)
	{
		DrawGizmosForTransform(pModel.transform.localToWorldMatrix, pSelected);
	}
		
	private void DrawGizmosForTransform(Matrix4x4 localToWorld, bool pSelected)
	{
		Gizmos.matrix = localToWorld;
		if(pSelected)
		{
			Gizmos.color = new Color(0.1f, 0.1f, 1.0f);
		}
		else
		{
			Gizmos.color = Color.gray;
		}

		// rough shape
		Vector3 down = Vector3.down * 2.0f;
		// Two zero-thickness slabs: a horizontal one at pickup height along carriagePickupLength
		// and a vertical one at half that height along carriageLength.
		Gizmos.DrawCube(new Vector3(0.0f, carriagePickupOffset.y, 0.0f), new Vector3(1.0f, 0.0f, carriagePickupLength));
		Gizmos.DrawCube(new Vector3(0.0f, carriagePickupOffset.y * 0.5f, 0.0f), new Vector3(0.0f, 1.0f, carriageLength));
		if(placementParticles != null)
		{
			Gizmos.DrawSphere(placementParticles.localPosition, 0.2f);	
		}			
	}
}
