using UnityEngine;

/// <summary>
/// Marks an int field as a mask of the owning TrackLayer's configurations, for the inspector.
/// </summary>
public class TrackLayerConfigAttribute : PropertyAttribute
{
}
