/// <summary>
/// A track piece of fixed shape; its length is the depth of its bounds.
/// </summary>
public class StaticTrack : TrackBase
{
}
