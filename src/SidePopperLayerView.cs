/// <summary>
/// Layer view (editor only) of a side popper.
/// </summary>
public class SidePopperLayerView : TrackObjectLayerView
{
	protected override string GetTrackObjectTypeName()
	{
		return "SidePopper";
	}

	public override System.Type GetExpectedModelType()
	{
		return typeof(SidePopperModel);
	}

	public override System.Type GetExpectedCollisionType()
	{
		return typeof(SidePopperCollision);
	}
}
