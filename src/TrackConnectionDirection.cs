/// <summary>
/// Which end of a track a connection point is on.
/// </summary>
public enum TrackConnectionDirection
{
	Input,
	Output,
}
