// Stand-in for the engine's Resources and TextAsset: loads from the repository's Resources folder.
namespace UnityEngine
{
	public static class Resources
	{
	}

	public class TextAsset : Object
	{
	}
}
