using UnityEngine;

/// <summary>
/// A runtime view placed on a track.
/// </summary>
public interface ITrackView
{
	Transform transform { get; }
	GameObject gameObject { get; }
}
