/// <summary>
/// Drives the track the player runs on.
/// </summary>
public interface ITrackController
{
	TrackNode currentNode { get; }
	void SetCurrentNode(TrackNode pNode);
	TrackBuilder builder { get; }
	void ResetLaneItems();
}
