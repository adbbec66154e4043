/*
 * Model for a cloud track object. Every override only calls the base version, so validation, setup
 * and gizmo drawing behave as in the base track model.
 */
using UnityEngine;

public class CloudObjectModel : TrackObjectModel , ValidationUtility.IValidatable
{
	public override void RunValidation()
	{
		base.RunValidation();
	}
	

	
	protected override void Awake()
	{
		base.Awake();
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
	}
}
