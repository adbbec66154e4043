// Stand-in for HOTween (Holoville.HOTween): src only imports the namespace (TrackLayer.cs) and
// starts no tween, so its tween engine has no members here.
namespace Holoville.HOTween
{
	public static class HOTween
	{
	}
}
