using UnityEngine;
using System.Linq;
public class LaneWalkerCollision : TrackObjectCollision
{
	/// <summary>
	/// At least one child collider must carry the ObstacleLaneWalker tag.
	/// </summary>
	public override void RunValidation()
	{
		base.RunValidation();

		//any child object with an ObstacleLaneWalker tag expected.
		if(!gameObject.GetComponentsInChildren<Collider>().Any(c=>c.tag == "ObstacleLaneWalker"))
		{
			throw new ValidationException("Expected collider's with tag ObstacleLaneWalker on Train", gameObject);
		}
	}
}
