using UnityEngine;

/// <summary>
/// Marks a string field as the name of one of the owning TrackLayer's splines, for the inspector.
/// </summary>
public class TrackLayerSplinePopupAttribute : PropertyAttribute
{
	public bool allowNone;

	public TrackLayerSplinePopupAttribute(bool pAllowNone)
	{
		allowNone = pAllowNone;
	}
}
