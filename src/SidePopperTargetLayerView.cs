/// <summary>
/// Layer view (editor only) of a side popper kick target.
/// </summary>
public class SidePopperTargetLayerView : TrackObjectLayerView
{
	protected override string GetTrackObjectTypeName()
	{
		return "SidePopperTarget";
	}

	public override System.Type GetExpectedModelType()
	{
		return typeof(SidePopperTargetModel);
	}

	public override System.Type GetExpectedCollisionType()
	{
		return typeof(SidePopperTargetCollision);
	}
}
